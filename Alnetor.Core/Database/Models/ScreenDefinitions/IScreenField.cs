/*
 * Declares a screen field definition with name, type, category, mandatory flag, bounds and
 * validation settings, extending IDbModelsBase.
 */
using Alnetor.Core.Enums.Screens;
using System;

namespace Alnetor.Core.Database.Models.ScreenDefinitions
{
    public interface IScreenField : IDbModelsBase
    {
        int CategoryId { get; set; }  
        Nullable<int> DecimalFractions { get; set; }
        string Name { get; set; }   
        bool Mandatory { get; set; }
        /// <summary>
        /// Max, Min and DecimalFractions are nullable, as are MinDate and MaxDate, so any bound can
        /// be left unset.
        /// </summary>
        Nullable<decimal> Max { get; set; }
        Nullable<decimal> Min { get; set; }  
        string FieldTypeId { get; set; }
        string ValidationLevel { get; set; }
        string ValidationMessage { get; set; }
        int PnId { get; set; }
        ScreenType ScreenFieldTypeEnum { get; set; }
        DateTime? MinDate { get; set; }
        DateTime? MaxDate { get; set; }
        string ValueLocation { get; set; }
    }
}
