/*
 * Checks names of search criteria and result-list columns against a fixed list of allowed names
 * built in the constructor. Validation stops at the first unknown name and leaves it in
 * LastInvalidSearchCriterion so the caller can report it. Criteria and columns share the same
 * list, so a name valid for one is valid for the other.
 */
using System.Collections.Generic;
using Dial.Infrastructure.Logging;
using StandardOfflinePlugin.Controller;

namespace StandardOfflinePlugin.Impl.Validation
{
    internal class SearchCriteriaValidator
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Allowed names, matched with List.Contains, which compares exactly and case-sensitively,
        /// so article_name is rejected where Article_Name passes.
        /// </summary>
        private List<string> _possibleSearchCriteria;

        /// <summary>
        /// Written only on failure and never cleared, so after a successful check it still holds
        /// the name from an earlier failure.
        /// </summary>
        public string LastInvalidSearchCriterion { get; set; }

        public SearchCriteriaValidator()
        {
            _logger = ControllerLocator.LoggingController.Factory.CreateForType<SearchCriteriaValidator>();
            CreatePossibleSearchCriteriaList();
        }

        /// <summary>
        /// Checks in list order and returns false at the first unknown name; an empty list passes,
        /// and a null list throws NullReferenceException in the foreach.
        /// </summary>
        public bool AreSearchCriteriaValid(List<string> toValidate)
        {
            foreach (var search in toValidate)
            {
                if (!_possibleSearchCriteria.Contains(search))
                {
                    LastInvalidSearchCriterion = search;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Result-list columns are checked against the same names as search criteria, and a failure
        /// here also sets LastInvalidSearchCriterion.
        /// </summary>
        public bool AreResultListColumnsValid(List<string> toValidate)
        {
            return AreSearchCriteriaValid(toValidate);
        }

        /// <summary>
        /// Called once from the constructor; the null check keeps an existing list, so a second
        /// call would append every name again, which Contains tolerates.
        /// </summary>
        private void CreatePossibleSearchCriteriaList()
        {
            if (_possibleSearchCriteria == null)
                _possibleSearchCriteria = new List<string>();

            // Names follow a Source_Field pattern with the prefixes Article, LuminaireCase, Group1
            // to Group4, Lamp and Equipment; a criterion missing from this list makes every
            // configuration that uses it fail validation.
            _possibleSearchCriteria.Add("Article_Name");
            _possibleSearchCriteria.Add("Article_Number");
            _possibleSearchCriteria.Add("Article_EanNumber");
            _possibleSearchCriteria.Add("Article_MountingType");
            _possibleSearchCriteria.Add("Article_DcMountingType");
            _possibleSearchCriteria.Add("Article_DcLightDistribution");
            _possibleSearchCriteria.Add("Article_DcAdjustability");
            _possibleSearchCriteria.Add("Article_DcShape");
            _possibleSearchCriteria.Add("Article_DcProtection");
            _possibleSearchCriteria.Add("Article_DcControllable");
            _possibleSearchCriteria.Add("Article_LightSourceName");
            _possibleSearchCriteria.Add("Article_ProductTypeName");
            _possibleSearchCriteria.Add("Article_NrLamps");
            _possibleSearchCriteria.Add("Article_NrLeos");
            _possibleSearchCriteria.Add("Article_IkRating");
            _possibleSearchCriteria.Add("Article_ApplianceClass");
            _possibleSearchCriteria.Add("Article_NominalVoltage");
            _possibleSearchCriteria.Add("Article_AdditionalText1");
            _possibleSearchCriteria.Add("Article_Flux");
            _possibleSearchCriteria.Add("Article_TotalFlux");
            _possibleSearchCriteria.Add("Article_Power");
            _possibleSearchCriteria.Add("Article_TotalPower");
            _possibleSearchCriteria.Add("LuminaireCase_Dimensionsinmeter");
            _possibleSearchCriteria.Add("LuminaireCase_Dimensionsinmillimeter");
            _possibleSearchCriteria.Add("Group1_Name");
            _possibleSearchCriteria.Add("Group2_Name");
            _possibleSearchCriteria.Add("Group3_Name");
            _possibleSearchCriteria.Add("Group4_Name");
            _possibleSearchCriteria.Add("Lamp_Name");
            _possibleSearchCriteria.Add("Lamp_ColorTemperature");
            _possibleSearchCriteria.Add("Lamp_Power");
            _possibleSearchCriteria.Add("Lamp_DcLampType");
            _possibleSearchCriteria.Add("Lamp_Flux");
            _possibleSearchCriteria.Add("Lamp_Ilcos");
            _possibleSearchCriteria.Add("Lamp_Manufacturer");
            _possibleSearchCriteria.Add("Lamp_Efficacy");
            _possibleSearchCriteria.Add("Lamp_Socket");
            _possibleSearchCriteria.Add("Lamp_Color");
            _possibleSearchCriteria.Add("Lamp_ColorIndex");
            _possibleSearchCriteria.Add("Lamp_HalfSpreadDivergence");
            _possibleSearchCriteria.Add("Lamp_UtilityFrequency");
            _possibleSearchCriteria.Add("Lamp_IntegratedBallast");
            _possibleSearchCriteria.Add("Lamp_RequiredBallast");
            _possibleSearchCriteria.Add("Lamp_Length");
            _possibleSearchCriteria.Add("Lamp_Width");
            _possibleSearchCriteria.Add("Lamp_Height");
            _possibleSearchCriteria.Add("Lamp_LifeTime");
            _possibleSearchCriteria.Add("Lamp_Voltage");
            _possibleSearchCriteria.Add("Equipment_Power");
            _possibleSearchCriteria.Add("Equipment_NrLamps");
            _possibleSearchCriteria.Add("Equipment_NrLampsAndName");
            _possibleSearchCriteria.Add("Equipment_NrLampsAndPower");
            _possibleSearchCriteria.Add("Equipment_NrLampsAndNameAndPower");
        }
    }
}
