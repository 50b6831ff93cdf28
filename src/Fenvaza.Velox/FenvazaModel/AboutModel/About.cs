/*
 * Fixed identity and version data reported through IAbout, with a single detector model.
 * SelectedDetector returns the first entry of DetectorModels, so reordering that array changes the
 * selection.
 */
using System;
using System.Linq;
using Fenvaza.Interface.About;

namespace Fenvaza.Velox.FenvazaModel.AboutModel
{
    public class About : IAbout
    {
        public Guid Id => new Guid("3FD55E0E-195A-405F-9A64-345DA7B9CB76");
        public Version FenvazaVersion => Version.Parse("0.0.1");
        public Version ApplicationVersion => Version.Parse("1.0.0");
        public string FenvazaName => "Velox Fenvaza";
        public string ApplicationName => "Velox";
        public string[] DetectorModels { get; } = {"Velox EAC"};
        public string SelectedDetector => DetectorModels.First();
    }
}
