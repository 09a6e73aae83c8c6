/*
 * Looks up the object ids behind a set of structure-set ids, opening its own data model for the
 * lookup through the factory given to its constructor.
 */
using System;
using DataModelAbstraction;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;


namespace NewBL
{
    public class NewBL_StructureSet : INewBL_StructureSet
    {
        public NewBL_StructureSet(Func<IDataModelAbstraction> _get_new_datamodel)
        {
            GetNewDataModel = _get_new_datamodel;
        }


        /// <summary>
        /// Leaves GetNewDataModel null, so this instance has no data model to open.
        /// </summary>
        public NewBL_StructureSet()
        { }

        public async Task<IEnumerable<long>> GetStructureSetObjectIDsAsync(IEnumerable<long> _structureset_ids, IdType _id_type)
        {
            IEnumerable<long> structureset_object_ids = null;
            await Task.Run(()=>
            {
                using (var data_model = GetNewDataModel())
                {
                    // ToList runs the join inside the using block, before the data model is
                    // disposed; Distinct drops repeated object ids, so two structure sets on
                    // object 7 give a single 7.
                    structureset_object_ids = data_model.StructureSets.Join(_structureset_ids,
                                                                            structureset => structureset.ID,
                                                                            structureset_id => structureset_id,
                                                                            (structureset, structureset_id) => structureset.ObjectID)
                                                                      .Distinct().ToList();
                }
            });
            return structureset_object_ids;
        }


        Func<IDataModelAbstraction> GetNewDataModel
        {
            get;
        }
    }
}
