/*
 * State shared by a screen that creates or edits one time entry. Mode and TimeEntry are read-only.
 * The chosen date, job, type, costcenter, sub costcenter, working time, break choice and comment
 * can be set. The three arrays hold the choices offered.
 */
using System;
using System.Collections.Generic;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Contexts
{
    public interface ICreateOrEditTimeEntryContext
    {
        CreateOrEditTimeEntryContextMode Mode { get; }

        TimeEntry TimeEntry { get; }

        DateTime ForDate { get; set; }

        Job SelectedJob { get; set; }

        TimeEntryType SelectedType { get; set; }
        Costcenter SelectedCostcenter { get; set; }
        SubCostcenter SelectedSubCostcenter { get; set; }

        bool HasOptionalBreaks { get; }
        List<ClockInOut> OptionalBreaks { get; }
        bool WorkingThroughBreaks { get; set; }

        WorkingTime SelectedDayWorkingTime { get; set; }

        string Comment { get; set; }

        TimeEntryType[] TimeEntryTypes { get; }
        Costcenter[] Costcenters { get; }
        SubCostcenter[] SubCostcenters { get; }
    }
}
