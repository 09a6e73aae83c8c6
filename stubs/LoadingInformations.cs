// Stand-in for the application's loading informations: it records each error it is told of.
using System;
using System.Collections.Generic;
using BLCommon;

namespace BL
{
    public class LoadingInformations : ILoadingInformations
    {
        public List<Tuple<PopulatorError, ErrorSource>> Errors { get; } = new List<Tuple<PopulatorError, ErrorSource>>();

        public void ProcessError(PopulatorError _error, ErrorSource _source)
        {
            lock (Errors)
            {
                Errors.Add(new Tuple<PopulatorError, ErrorSource>(_error, _source));
            }
        }
    }
}
