/*
 * Checks each rule of the rapport and absence validators on one time entry context. Each case
 * builds a job that ended yesterday, whose company holds one costcenter with two subcostcenters
 * plus a second costcenter with none. It adds an eight-hour productive entry from yesterday in a
 * Create context, applies one named change, and strips cost centres from absences. A case passes
 * when the expected text appears among the error codes or messages, or when null is expected and
 * there are no errors at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Selnotor.BusinessLayer.Services.Contexts;
using Selnotor.BusinessLayer.Validation;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Models;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    public sealed class ValidatorTests
    {
        /// <summary>A valid entry on the job's last day (an absence has no cost centres), then one change that breaks a rule.</summary>
        [Theory]
        [InlineData("Rapport", "valid", null)]
        [InlineData("Rapport", "no type", "NotEmptyValidator")]
        [InlineData("Rapport", "type without id", "GuidModelNotEmptyGuidValidator")]
        [InlineData("Rapport", "costcenter without id", "RapportView_Costcenter_Empty_Error")]
        [InlineData("Rapport", "subcostcenter without id", "RapportView_SubCostcenter_Empty_Error")]
        [InlineData("Rapport", "start before job", "RapportView_StartTime_Before_Job_Error")]
        [InlineData("Rapport", "end before start", "GreaterThanValidator")]
        [InlineData("Rapport", "end after job", "RapportView_EndTime_After_Job_Error")]
        [InlineData("Rapport", "start in future", "RapportView_StartTime_In_Future")]
        [InlineData("Rapport", "end in future", "RapportView_EndTime_In_Future")]
        [InlineData("Rapport", "archived costcenter", "RapportView_Costcenter_Archived")]
        [InlineData("Rapport", "archived subcostcenter", "RapportView_SubCostcenter_Archived")]
        [InlineData("Rapport", "foreign subcostcenter", "RapportView_SubCostcenter_Invalid")]
        [InlineData("Rapport", "subcostcenter without costcenter", null)]
        [InlineData("Absence", "valid", null)]
        [InlineData("Absence", "type without id", "AbsenceView_Type_Empty_Error")]
        [InlineData("Absence", "costcenter", "EmptyValidator")]
        [InlineData("Absence", "subcostcenter", "EmptyValidator")]
        [InlineData("Absence", "start before job", "RapportView_StartTime_Before_Job_Error")]
        [InlineData("Absence", "end before start", "AbsenceView_StartTime_Before_EndTime_Error")]
        [InlineData("Absence", "end after job", "RapportView_StartTime_Before_Job_Error")]
        public void EachRuleRejectsItsCase(string validator, string change, string expected)
        {
            // Yesterday, so the unchanged entry lies in the past and on the job's last day.
            var day = DateTime.Today.AddDays(-1);
            var subcostcenters = new List<SubCostcenter> { new SubCostcenter { Id = Guid.NewGuid() }, new SubCostcenter { Id = Guid.NewGuid() } };
            var costcenter = new Costcenter { Id = Guid.NewGuid(), SubCostcenters = subcostcenters };
            var job = new Job
            {
                Id = Guid.NewGuid(), StartDate = day.AddDays(-10), EndDate = day,
                Company = new Company { Costcenters = new List<Costcenter> { costcenter, new Costcenter { Id = Guid.NewGuid() } } },
                WorkingTimeModel = new WorkingTimeModel { WorkingTimes = new List<WorkingTime>() }
            };
            var entry = new TimeEntry
            {
                Job = job, Type = new TimeEntryType { Id = Guid.NewGuid(), IsProductive = true }, Costcenter = costcenter,
                SubCostcenter = subcostcenters[0], StartTime = day.AddHours(8), EndTime = day.AddHours(16)
            };
            // The context is built before the change, so later edits to the entry and job reach it
            // through the same objects. The case that empties the company's costcenters calls
            // RefreshCostcenters so the context sees that.
            var context = new CreateOrEditTimeEntryContext(day, entry, new[] { entry.Type }, CreateOrEditTimeEntryContextMode.Create);
            // Taken once, so both future cases are measured from the same moment.
            var now = DateTime.Now;
            switch (change)
            {
                case "no type": entry.Type = null; break;
                case "type without id": entry.Type.Id = Guid.Empty; break;
                case "costcenter without id": costcenter.Id = Guid.Empty; break;
                case "subcostcenter without id": entry.SubCostcenter.Id = Guid.Empty; break;
                case "start before job": entry.StartTime = job.StartDate.AddMinutes(-1); break;
                case "end before start": entry.EndTime = entry.StartTime; break;
                // One second past the job's VirtualEndDate, not its EndDate.
                case "end after job": entry.EndTime = job.VirtualEndDate.AddSeconds(1); break;
                // EndDate is cleared so that times after now are not also after the job's end.
                // Here the start is 6.5 hours ahead.
                case "start in future": job.EndDate = null; (entry.StartTime, entry.EndTime) = (now.AddHours(6.5), now.AddHours(7)); break;
                case "end in future": job.EndDate = null; (entry.StartTime, entry.EndTime) = (now.AddHours(5), now.AddHours(14.5)); break;
                case "archived costcenter": costcenter.ArchivedOn = day; break;
                case "archived subcostcenter": entry.SubCostcenter.ArchivedOn = day; break;
                // A subcostcenter with a fresh id, so it is not among the selected costcenter's
                // two.
                case "foreign subcostcenter": entry.SubCostcenter = new SubCostcenter { Id = Guid.NewGuid() }; break;
                // With no costcenters on the company, a subcostcenter without a costcenter is
                // expected to pass the rapport rules.
                case "subcostcenter without costcenter": job.Company.Costcenters.Clear(); context.RefreshCostcenters(); entry.Costcenter = null; entry.SubCostcenter = subcostcenters[0]; break;
                case "costcenter": entry.SubCostcenter = null; break;
                case "subcostcenter": entry.Costcenter = null; entry.SubCostcenter = subcostcenters[0]; break;
            }
            // Absences lose both cost centres except in the two cases that test this rule. There,
            // "costcenter" leaves only the costcenter set and "subcostcenter" only the
            // subcostcenter.
            if (validator == "Absence" && change != "costcenter" && change != "subcostcenter")
            {
                (entry.Costcenter, entry.SubCostcenter) = (null, null);
            }

            IValidator<ICreateOrEditTimeEntryContext> rules = validator == "Rapport" ? new RapportValidator() : new AbsenceValidator();
            var errors = rules.Validate(context).Errors;

            if (expected == null)
            {
                Assert.Empty(errors);
            }
            else
            {
                // Searching codes and messages together lets a case name either a FluentValidation
                // code such as NotEmptyValidator or one of the app's texts such as
                // RapportView_Costcenter_Empty_Error.
                Assert.Contains(expected, errors.Select(e => e.ErrorCode).Concat(errors.Select(e => e.ErrorMessage)));
            }
        }
    }
}
