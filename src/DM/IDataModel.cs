using System.Collections.Generic;

namespace DM
{
    /// <summary>
    /// The loaded objects of one data model.
    /// </summary>
    public interface IDataModel
    {
        IEnumerable<IPlan> GetPlans();
        IEnumerable<IDataCommon> GetSeries();
    }
}
