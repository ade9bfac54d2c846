/*
 * Validation rules for an absence time entry. A job and a type with a non-empty Id are required,
 * and no cost centre or sub cost centre may be set. The entry must start no earlier than the job,
 * and end after its start but no later than the job's VirtualEndDate.
 */
using FluentValidation;
using Selnotor.BusinessLayer.Validation.Validators;
using Selnotor.DataModels.Contexts;

namespace Selnotor.BusinessLayer.Validation
{
    public sealed class AbsenceValidator : AbstractValidator<ICreateOrEditTimeEntryContext>
    {
        public AbsenceValidator()
        {
            RuleFor(obj => obj.TimeEntry.Job)
                .NotEmpty();

            RuleFor(obj => obj.TimeEntry.Type)
                .NotEmpty()
                .SetValidator(new GuidModelNotEmptyGuidValidator<ICreateOrEditTimeEntryContext, DataModels.Models.TimeEntryType>())
                .WithMessage("AbsenceView_Type_Empty_Error");
            RuleFor(obj => obj.TimeEntry.Costcenter).Empty();
            RuleFor(obj => obj.TimeEntry.SubCostcenter).Empty();

            RuleFor(obj => obj.TimeEntry.StartTime).NotEmpty()
                .GreaterThanOrEqualTo(obj => obj.TimeEntry.Job.StartDate)
                .WithMessage("RapportView_StartTime_Before_Job_Error");
            // Each WithMessage applies to the validator just before it, so the ordering check and
            // the job-end check report different messages.
            RuleFor(obj => obj.TimeEntry.EndTime).NotEmpty()
                .GreaterThan(obj => obj.TimeEntry.StartTime)
                .WithMessage("AbsenceView_StartTime_Before_EndTime_Error")
                .LessThanOrEqualTo(obj => obj.TimeEntry.Job.VirtualEndDate)
                .WithMessage("RapportView_StartTime_Before_Job_Error");
        }
    }
}
