/*
 * Exports keyed sets of identified items to an output path and raises property-change
 * notifications.
 */
using BLCommon;
using System.Collections.Generic;
using System.ComponentModel;

namespace NewBL
{
    public interface INewBL_Export : INotifyPropertyChanged
    {
        bool Export(Dictionary<long, HashSet<IItemIdentification>> _export_items, string _output_path, string _name_not_available, IAction _action);
    }
}
