/*
 * Internal contract for filling a new data model with objects whose IDs arrive as a task.
 * InitializationFinished carries the populated model.
 */
using DM;
using Usuals.EventTools;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewBL
{
    internal interface IPartialDataModelPopulator
    {
        event System.EventHandler<AddedEventArgs<IDataModel>> InitializationFinished;
        Task StartPopulateObjectsAsync(long _planId, Task<IEnumerable<long>> _object_ids_task);
    }
}
