namespace DataModelAbstraction
{
    /// <summary>
    /// Order of the patient list.
    /// </summary>
    public enum PatientSortRule
    {
        Name,
        PersonID,
    }
}
