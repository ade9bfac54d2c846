/*
 * Validation rules for a time entry. A cost centre and sub cost centre are required only when the
 * context offers more than one to choose from. Times must lie within the job's dates, end after
 * start, and not reach too far ahead. A cost centre or sub cost centre that is set must not be
 * archived, and a set sub cost centre must belong to its cost centre's list.
 */
using System;
using FluentValidation;
using Selnotor.BusinessLayer.Validation.Validators;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Validation
{
    public sealed class RapportValidator : AbstractValidator<ICreateOrEditTimeEntryContext>
    {
        public RapportValidator()
        {
            RuleFor(context => context.TimeEntry.Job)
                .NotEmpty();

            RuleFor(context => context.TimeEntry.Type)
                .NotEmpty()
                .SetValidator(new GuidModelNotEmptyGuidValidator<ICreateOrEditTimeEntryContext, TimeEntryType>());

            // When covers the whole chain, so with zero or one cost centre on offer nothing is
            // checked; WithMessage sets only the Id check's message.
            RuleFor(context => context.TimeEntry.Costcenter)
                .NotEmpty()
                .SetValidator(new GuidModelNotEmptyGuidValidator<ICreateOrEditTimeEntryContext, Costcenter>())
                .When(context => context.Costcenters.Length > 1)
                .WithMessage("RapportView_Costcenter_Empty_Error");

            RuleFor(context => context.TimeEntry.SubCostcenter)
                .NotEmpty()
                .SetValidator(new GuidModelNotEmptyGuidValidator<ICreateOrEditTimeEntryContext, SubCostcenter>())
                .When(context => context.SubCostcenters.Length > 1)
                .WithMessage("RapportView_SubCostcenter_Empty_Error");

            RuleFor(context => context.TimeEntry.StartTime)
                .NotEmpty()
                .GreaterThanOrEqualTo(obj => obj.TimeEntry.Job.StartDate)
                .WithMessage("RapportView_StartTime_Before_Job_Error");

            // The message belongs to the job-end check only; an end at or before the start reports
            // FluentValidation's default message.
            RuleFor(obj => obj.TimeEntry.EndTime)
                .NotEmpty()
                .GreaterThan(obj => obj.TimeEntry.StartTime)
                .LessThanOrEqualTo(obj => obj.TimeEntry.Job.VirtualEndDate)
                .WithMessage("RapportView_EndTime_After_Job_Error");

            RuleFor(obj => obj.TimeEntry.StartTime)
                .NotEmpty();

            // DateTime.Now is read once, when the validator is built, so the limits are fixed
            // then: built at 08:00 local time, a start up to 14:00 and an end up to 22:00 pass.
            RuleFor(obj => obj.TimeEntry.StartTime)
                .LessThanOrEqualTo(DateTime.Now.AddHours(6))
                .WithMessage("RapportView_StartTime_In_Future");
            
            RuleFor(obj => obj.TimeEntry.EndTime)
                .LessThanOrEqualTo(DateTime.Now.AddHours(14))
                .WithMessage("RapportView_EndTime_In_Future");

            // Nested rules run only when the cost centre is set, so ArchivedOn is never read from
            // null.
            When(context => context.TimeEntry.Costcenter != null, () =>
            {
                RuleFor(context => context.TimeEntry.Costcenter.ArchivedOn)
                    .Empty()
                    .WithMessage("RapportView_Costcenter_Archived");
            });

            When(context => context.TimeEntry.SubCostcenter != null, () =>
            {
                RuleFor(context => context.TimeEntry.SubCostcenter.ArchivedOn)
                    .Empty()
                    .WithMessage("RapportView_SubCostcenter_Archived");

                RuleFor(context => context.TimeEntry)
                    .SetValidator(new SubCostcenterValidator<ICreateOrEditTimeEntryContext, TimeEntry>())
                    .WithMessage("RapportView_SubCostcenter_Invalid");
            });
        }
    }
}
