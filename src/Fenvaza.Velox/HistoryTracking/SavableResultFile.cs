/*
 * Serializable copy of an IResultFile's name and file value, turned back into a
 * ResultsModel.ResultFile when an ImageResult is rebuilt.
 */
using System;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Results;

namespace Fenvaza.Velox.HistoryTracking
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class SavableResultFile
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string File { get; set; }
        public SavableResultFile(IResultFile resultFile)
        {
            Name = resultFile.Name;
            File = resultFile.File;
        }
    }
}
