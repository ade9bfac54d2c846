/*
 * Property check that fails only for a value implementing IGuidModel whose Id is Guid.Empty; null
 * and other types pass, leaving null to NotEmpty.
 */
using System;
using FluentValidation;
using FluentValidation.Validators;
using Selnotor.DataModels;

namespace Selnotor.BusinessLayer.Validation.Validators
{
    internal sealed class GuidModelNotEmptyGuidValidator<T, TProperty> : PropertyValidator<T, TProperty>
    {
        public override string Name => $"{nameof(GuidModelNotEmptyGuidValidator<T, TProperty>)}";

        public override bool IsValid(ValidationContext<T> context, TProperty value) =>
            !(value is IGuidModel model) || model.Id != Guid.Empty;
    }
}
