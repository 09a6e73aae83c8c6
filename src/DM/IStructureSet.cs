/*
 * A structure set of a data model, exposing its ROIs.
 */
using System.Collections.Generic;

namespace DM
{
    public interface IStructureSet : IDataCommon
    {
        IEnumerable<IDataCommon> ROIs { get; }
    }
}
