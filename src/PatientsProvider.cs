/*
 * Provides pages and counts of patients. AllPatientsProvider fixes a sort rule and filter words at
 * construction and runs the same patient query for every call. PatientsProvider takes a data model
 * from its factory on each call, asks its IPatientDataProvider for a page or a count, and projects
 * patient rows to Patient objects. The returned page is an IQueryable, so it runs against that
 * data model only when the caller enumerates it.
 */
using DataModelAbstraction;
using System;
using System.Linq;

namespace NewBL
{
    public class AllPatientsProvider : IPatientDataProvider
    {
        private INewBL_PatientQueries PatientQueries { get; }
        private PatientSortRule SortRule { get; }
        private IQueryable<string> FilterWords { get; }

        public AllPatientsProvider(INewBL_PatientQueries _patient_queries, PatientSortRule _sort_rule, IQueryable<string> _filter_words)
        {
            PatientQueries      = _patient_queries;
            SortRule            = _sort_rule;
            FilterWords         = _filter_words;
        }

        /// <summary>
        /// Returns the full sorted, filtered query without paging.
        /// </summary>
        public IQueryable<IPatientDMA> Patients(IDataModelAbstraction _data_model)
        {
            return PatientQueries.GetPatients(_data_model, SortRule, FilterWords);
        }

        public int PatientsCount(IDataModelAbstraction _data_model)
        {
            // Builds the same query as Patients. A null query counts as 0 patients.
            IQueryable<IPatientDMA> patients = PatientQueries.GetPatients(_data_model, SortRule, FilterWords);

            if (patients == null)
            {
                return 0;
            }

            return patients.Count();
        }

        public IQueryable<IPatientDMA> PatientsRange(IDataModelAbstraction _data_model, int _start, int _count)
        {
            // Skip and Take page through the sorted query, so paging is only stable if the sort
            // order is deterministic. _start counts from zero. A null query gives null.
            return PatientQueries.GetPatients(_data_model, SortRule, FilterWords)?.Skip(_start).Take(_count);
        }


    }

    public class PatientsProvider
    {
        #region Fields

        /// <summary>
        /// Called once per PatientsRange or Count, so each call works on its own data model.
        /// </summary>
        private Func<IDataModelAbstraction> GetDataModelAbstraction;

        #endregion
        

        #region Constructors

        public PatientsProvider(IPatientDataProvider _patients_provider
                                , Func<IDataModelAbstraction> _getDataModelAbstraction)
        {
            PatientDataProvider = _patients_provider;

            GetDataModelAbstraction = _getDataModelAbstraction;
        }

        #endregion

        public IQueryable<Patient> PatientsRange (int _start_index, int _page_count)
        {
            // The data model comes from the factory here and is not disposed in this method. The
            // deferred query returned below still uses it when enumerated.
            IDataModelAbstraction data_model = GetDataModelAbstraction();

            IQueryable<Patient> patients = null;

            // The indices pass straight to the provider. With AllPatientsProvider, start 20 and
            // count 10 give the 21st to 30th patients of the sorted list.
            IQueryable<IPatientDMA> distinct_patients = PatientDataProvider.PatientsRange(data_model, _start_index, _page_count);

            if (distinct_patients != null)
            {
                // The projection stays part of the query, so only ID, PersonID and PatientFullName
                // are read. ObjectID takes the row's ID.
                patients = distinct_patients.Select(patient => new Patient
                                                                    {
                                                                        ObjectID = patient.ID,
                                                                        PersonID = patient.PersonID,                                                                            
                                                                        Name = patient.PatientFullName
                                                                    });
            }
                                         

            return patients;
        }

        public int? Count()
        {
            // Counts with the same provider settings as PatientsRange, so the total matches the
            // pages.
            IDataModelAbstraction data_model = GetDataModelAbstraction();

            return PatientDataProvider.PatientsCount(data_model);
        }


        #region Properties

        private IPatientDataProvider PatientDataProvider { get; }

        #endregion


    }
}
