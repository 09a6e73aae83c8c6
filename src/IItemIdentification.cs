/*
 * Equatable item key made of ID and ItemType, used in export HashSets.
 */
using System;

namespace NewBL
{
    public interface IItemIdentification : IEquatable<IItemIdentification>
    {
        long ID { get; }
        ItemType Type { get;  }
    }
}
