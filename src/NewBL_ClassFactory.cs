/*
 * Builds the business-logic and query objects behind the INewBL_ interfaces, with each method only
 * constructing one concrete class from the arguments it is given. The query objects take no
 * arguments, so they can be created first. The Plan, Series and Patient logic take the matching
 * query objects. Node then needs the Patient and Series logic, and Export needs the Plan, Series,
 * Patient, Dose, RTImage and StructureSet logic plus the object queries. Every logic object
 * receives a Func<IDataModelAbstraction> instead of a data model, so it can obtain a data model
 * when it needs one.
 */
using System;
using DataModelAbstraction;

namespace NewBL
{
    using BL;
    using DM;
    using Usuals.EventTools;


    /// <summary>
    /// Holds no state, so one instance can serve any number of calls, and each call returns a new
    /// object.
    /// </summary>
    public class NewBL_ClassFactory : INewBL_ClassFactory
    {
        public INewBL_Patient CreatePatientBL(Func<IDataModelAbstraction> _get_datamodel,
                                              INewBL_PlanQueries _plan_queries,
                                              INewBL_SeriesQueries _series_queries,
                                              INewBL_PatientQueries _patient_queries)
        {
            return new NewBL_Patient(_get_datamodel, _plan_queries, _series_queries, _patient_queries);
        }

        /// <summary>
        /// Each call returns a separate instance, and the same query object may be shared by
        /// several logic objects, as Patient and Node both accept patient queries.
        /// </summary>
        public INewBL_PatientQueries CreatePatientQueries()
        {
            return new NewBL_PatientQueries();
        }

        public INewBL_PlanQueries CreatePlanQueries()
        {
            return new NewBL_PlanQueries();
        }

        public INewBL_Plan CreatePlanBL(Func<IDataModelAbstraction> _get_datamodel,
                                        INewBL_PlanQueries _plan_queries)
        {
            return new NewBL_Plan(_get_datamodel, _plan_queries);
        }

        public INewBL_Series CreateSeriesBL(Func<IDataModelAbstraction> _get_datamodel,
                                            INewBL_SeriesQueries _series_queries)
        {
            return new NewBL_Series(_get_datamodel, _series_queries);
        }

        public INewBL_Node CreateNodeBL(Func<IDataModelAbstraction> _get_datamodel,
                                        INewBL_Patient _patient_bl,
                                        INewBL_PatientQueries _patient_queries,
                                        INewBL_Series _series_bl)
        {
            return new NewBL_Node(_get_datamodel, _patient_bl, _patient_queries, _series_bl);
        }

        public INewBL_Export CreateExportBL(Func<IDataModelAbstraction> _get_datamodel,
                                            INewBL_Plan _planBL,
                                            INewBL_Series _series_bl,
                                            INewBL_Patient _patient_bl,
                                            INewBL_Dose _doseBL,
                                            INewBL_RTImage _rtimageBL,
                                            INewBL_StructureSet _structuresetBL,
                                            INewBL_ObjectQueries _object_queries)
        {
            return new NewBL_Export(_get_datamodel, _planBL, _series_bl, _patient_bl, _doseBL, _rtimageBL, _structuresetBL, _object_queries);
        }

        public INewBL_ObjectQueries CreateObjectQueries()
        {
            return new NewBL_ObjectQueries();
        }

        /// <summary>
        /// Dose, StructureSet and RTImage need only the data-model factory, so they can be built in
        /// any order before Export.
        /// </summary>
        public INewBL_Dose CreateDoseBL(Func<IDataModelAbstraction> _get_datamodel)
        {
            return new NewBL_Dose(_get_datamodel);
        }

        public INewBL_StructureSet CreateStructureSetBL(Func<IDataModelAbstraction> _get_datamodel)
        {
            return new NewBL_StructureSet(_get_datamodel);
        }

        public INewBL_RTImage CreateRTImageBL(Func<IDataModelAbstraction> _get_datamodel)
        {
            return new NewBL_RTImage(_get_datamodel);
        }

        public INewBL_SeriesQueries CreateSeriesQueries()
        {
            return new NewBL_SeriesQueries();
        }
    }
}
