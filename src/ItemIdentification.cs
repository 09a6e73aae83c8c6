/*
 * Identifies an item by its ID and type; two identifications are equal when both match, so hash
 * sets drop duplicates.
 */
using System;

namespace NewBL {
	public class ItemIdentification : IItemIdentification, IEquatable<IItemIdentification>{
		public ItemIdentification(long _id, ItemType _type) {
			this.ID = _id;
			this.Type = _type;
		}

		public ItemType Type { get; }

		public long ID { get; }

		public bool Equals(IItemIdentification other) {
			if(other == null) {
				return false;
			}

			if(other.ID != this.ID || other.Type != this.Type) {
				return false;
			}
			return true;
		}

		public override bool Equals(object obj) {
			return Equals(obj as IItemIdentification);
		}

		public override int GetHashCode() {
			int hash = 23;
			// The long ID is cast to int, so only its low 32 bits count; Equals still compares the
			// full ID. For ID 5 and type value 2: 23*31+5=718, then 718*31+2=22260.
			hash = hash * 31 + (int)this.ID;
			hash = hash * 31 + (int)this.Type;
			return hash;
		}
		
	}
}
