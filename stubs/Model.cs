// Stand-in for the article model Dial.PlugInComponents.Model: plain data classes with the members
// that the catalogue reads. Every list and dictionary starts empty, so JSON may leave them out.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugInComponents.Model
{
    public class Article
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string EanNumber { get; set; }
        public string MountingType => MountingTypes.FirstOrDefault()?.MountingType;
        public string LightSourceName { get; set; }
        public string ProductTypeName { get; set; }
        public string IkRating { get; set; }
        public string ApplianceClass { get; set; }
        public string NominalVoltage { get; set; }
        public int NrLamps { get; set; }
        public int NrLeos { get; set; }
        public double Flux { get; set; }
        public double TotalFlux { get; set; }
        public double Power { get; set; }
        public List<ArticleMountingType> MountingTypes { get; set; } = new List<ArticleMountingType>();
        public List<DcItem> DCLightDistribution { get; set; } = new List<DcItem>();
        public List<DcItem> DCMountingType { get; set; } = new List<DcItem>();
        public List<DcItem> DCAdjustability { get; set; } = new List<DcItem>();
        public List<DcItem> DCShape { get; set; } = new List<DcItem>();
        public List<DcItem> DCProtection { get; set; } = new List<DcItem>();
        public List<DcItem> DCControlable { get; set; } = new List<DcItem>();
        public List<DcItem> DCMountingPlace { get; set; } = new List<DcItem>();
        public Dictionary<string, string> AdditionalInfos { get; set; } = new Dictionary<string, string>();
        public List<Lamp> Lamps { get; set; } = new List<Lamp>();
        public List<Equipment> Equipments { get; set; } = new List<Equipment>();
        public List<LuminaireCase> LuminaireCases { get; set; } = new List<LuminaireCase>();
        public List<Region> Regions { get; set; } = new List<Region>();
        /// <summary>Keyed by group name, such as "Group1".</summary>
        public ConcurrentDictionary<string, Group> Groups { get; set; } = new ConcurrentDictionary<string, Group>();
    }

    public class ArticleMountingType
    {
        public string MountingType { get; set; }
    }

    public class DcItem
    {
        public string Value { get; set; }
    }

    public class Group
    {
        public Dictionary<string, GroupElement> Elements { get; set; } = new Dictionary<string, GroupElement>();
    }

    public class GroupElement
    {
        public string Name { get; set; }
        public int SortNo { get; set; }
    }

    /// <summary>Two regions are equal when their NodeIds are.</summary>
    public class Region
    {
        public string Name { get; set; }
        public int NodeId { get; set; }
        public List<int> UsedInArticles { get; set; } = new List<int>();

        public override bool Equals(object obj)
        {
            return obj is Region other && other.NodeId == NodeId;
        }

        public override int GetHashCode()
        {
            return NodeId;
        }
    }

    public class Lamp
    {
        public string Name { get; set; }
        public string ColorTemperature { get; set; }
        public double Power { get; set; }
        public string DCLampType { get; set; }
        public double Flux { get; set; }
        public string ILCOS { get; set; }
        public string Manufacturer { get; set; }
        public double Efficacy { get; set; }
        public string Socket { get; set; }
        public string Color { get; set; }
        public int ColorIndex { get; set; }
        public double HalfSpreadDivergence { get; set; }
        public string UtilityFrequency { get; set; }
        public bool IntegratedBallast { get; set; }
        public bool RequiredBallast { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double LifeTime { get; set; }
        public double Voltage { get; set; }
    }

    public class Equipment
    {
        public double Power { get; set; }
        public int NrLamps { get; set; }
        public string NrLampsAndName { get; set; }
        /// <summary>Item1 is the lamp count.</summary>
        public Tuple<int, double> NrLampsAndPower { get; set; }
        /// <summary>Item1 is the lamp count.</summary>
        public Tuple<int, string, double> NrLampsAndNameAndPower { get; set; }
    }

    public class LuminaireCase
    {
        public string DimensionsInMeters { get; set; }
        public string DimensionsInMilliMeters { get; set; }
    }
}
