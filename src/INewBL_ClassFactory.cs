/*
 * Factory for the NewBL business objects and their query objects. Query objects take no arguments
 * and can be created first. Each BL object takes a delegate that supplies the data model, plus the
 * queries or other BL objects it depends on. The node and export BLs receive other BL instances,
 * so those instances have to be created before them.
 */
using DataModelAbstraction;
using System;

namespace NewBL
{
    public interface INewBL_ClassFactory
    {
        INewBL_Patient CreatePatientBL(Func<IDataModelAbstraction> _get_datamodel, INewBL_PlanQueries _plan_queries, INewBL_SeriesQueries _series_queries, INewBL_PatientQueries _patient_queries);
        INewBL_Plan CreatePlanBL(Func<IDataModelAbstraction> _get_datamodel, INewBL_PlanQueries _plan_queries);
        INewBL_Node CreateNodeBL(Func<IDataModelAbstraction> _get_datamodel, INewBL_Patient _patient_bl, INewBL_PatientQueries _patient_query, INewBL_Series _series_bl);
        INewBL_PlanQueries CreatePlanQueries();
        INewBL_PatientQueries CreatePatientQueries();
        INewBL_SeriesQueries CreateSeriesQueries();
        INewBL_Series CreateSeriesBL(Func<IDataModelAbstraction> _get_datamodel, INewBL_SeriesQueries _series_queries);
        INewBL_Dose CreateDoseBL(Func<IDataModelAbstraction> _get_datamodel);
        INewBL_StructureSet CreateStructureSetBL(Func<IDataModelAbstraction> _get_datamodel);
        INewBL_RTImage CreateRTImageBL(Func<IDataModelAbstraction> _get_datamodel);
        INewBL_Export CreateExportBL(Func<IDataModelAbstraction> _get_datamodel, INewBL_Plan _planBL, INewBL_Series _series_bl, INewBL_Patient _patient_bl,
            INewBL_Dose _doseBL, INewBL_RTImage _rtimageBL, INewBL_StructureSet _structuresetBL, INewBL_ObjectQueries _object_queries);
        INewBL_ObjectQueries CreateObjectQueries();
    }
}
