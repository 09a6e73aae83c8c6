using System.Collections.Generic;

namespace BLCommon
{
    /// <summary>
    /// A running user task, handed in by the caller, that shows progress and collects status lines.
    /// </summary>
    public interface IAction
    {
        bool TaskInProgress { get; set; }
        int ProgressMax { get; set; }
        int ProgressState { get; set; }
        IList<string> StatusInformation { get; }
    }
}
