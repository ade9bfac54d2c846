/*
 * Rejecting an amendment needs a reason: RejectMessage fails when it is null, empty or only
 * whitespace.
 */
using FluentValidation;
using Selnotor.BusinessLayer.ViewModels;

namespace Selnotor.BusinessLayer.Validation
{
    public sealed class AmendmentRejectValidator : AbstractValidator<AmendmentRejectViewModel>
    {
        public AmendmentRejectValidator()
        {
            RuleFor(obj => obj.RejectMessage)
                .NotEmpty()
                .WithMessage("AmendmentReject_Message_Empty_Error");
        }
    }
}
