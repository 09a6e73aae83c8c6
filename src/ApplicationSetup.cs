/*
 * Plain data holder for an application setup record: IDs, an optional number, and a name and type
 * kept as strings.
 */
using System;

namespace NewBL {
	public class ApplicationSetup : DataModelAbstraction.IApplicationSetupDMA {
		public ApplicationSetup() {
		}

		public long ID {
			get; set;
		}

		public long PlanObjectID {
			get; set;
		}

		public int? ApplicationSetupNumber {
			get; set;
		}

		public String ApplicationSetupName {
			get; set;
		}

		public String ApplicationSetupType {
			get; set;
		}
	}
}
