using System;
using System.Collections.Generic;
using BLCommon;
using DM;
using Usuals.EventTools;

namespace BL
{
    /// <summary>
    /// Loads objects into its data model, from the database by object ID or from files, and raises
    /// InitializationFinished with itself when the data model is filled.
    /// </summary>
    public interface IDataModelPopulator
    {
        event EventHandler<AddedEventArgs<DataModelPopulator>> InitializationFinished;
        IDataModel DataModel { get; }
        void StartPopulateFromDataBase(IAction _action, IDatabaseBL _database_bl, ILoadingInformations _loading_informations, IEnumerable<long> _object_ids);
        void PopulateFromFiles(IEnumerable<FilePath> _files, IAction _action, IDatabaseBL _database_bl, ILoadingInformations _loading_informations);
    }
}
