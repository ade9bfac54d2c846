using FluentValidation;
using FluentValidation.Validators;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// Passes when the value is not a TimeEntry, the entry has no cost centre or the cost centre has
    /// no sub cost centre list. Otherwise the entry's sub cost centre must be in that list.
    /// </summary>
    internal sealed class SubCostcenterValidator<T, TProperty> : PropertyValidator<T, TProperty>
    {
        public override string Name => $"{nameof(SubCostcenterValidator<T, TProperty>)}";

        public override bool IsValid(ValidationContext<T> context, TProperty value) =>
            !(value is TimeEntry entry) 
            || entry.Costcenter?.SubCostcenters == null 
            || entry.Costcenter.SubCostcenters.Contains(entry.SubCostcenter);
    }
}
