namespace BLCommon
{
    /// <summary>
    /// Collects the errors met while data is loaded.
    /// </summary>
    public interface ILoadingInformations
    {
        void ProcessError(PopulatorError _error, ErrorSource _source);
    }
}
