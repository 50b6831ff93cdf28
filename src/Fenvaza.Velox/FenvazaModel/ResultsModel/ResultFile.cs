/*
 * Immutable pair of a result file's name and file value, set once by the constructor.
 */
using Fenvaza.Interface.Dataset.Results;

namespace Fenvaza.Velox.FenvazaModel.ResultsModel
{
    public class ResultFile : IResultFile
    {
        public string Name { get; }
        public string File { get; }

        public ResultFile(string name, string file)
        {
            Name = name;
            File = file;
        }
    }
}
