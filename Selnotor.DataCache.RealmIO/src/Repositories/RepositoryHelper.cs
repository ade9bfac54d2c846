/*
 * Copies domain models into Realm cache objects keyed by the string form of their Guid, and
 * deletes them again. Each typed CreateOrUpdate runs the generic upsert for its own object, then
 * upserts the objects it references and syncs its child lists, so one call writes a whole graph.
 * The generic upsert adds objects to the realm and maps onto managed objects, so callers must hold
 * an open write transaction. Deletion cascades through owned child lists, flagging cache objects
 * that implement IDeletableCacheModel and removing all others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Realms;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal static class RepositoryHelper
    {
        /// <summary>
        /// Links are assigned after the entry's own mapping, so the stored references are the
        /// managed objects returned here; a null related model leaves a null link. Costcenter
        /// brings its sub cost centers along, and Job brings its calendar, working-time model and
        /// company.
        /// </summary>
        public static TimeEntryCache CreateOrUpdate(IMapper mapper, Realm realm, TimeEntry timeEntry)
        {
            if (timeEntry is null)
            {
                return null;
            }

            TimeEntryCache timeEntryCache = CreateOrUpdate<TimeEntry, TimeEntryCache>(mapper, realm, timeEntry);

            timeEntryCache.Costcenter = CreateOrUpdate(mapper, realm, timeEntry.Costcenter);
            // Sub cost centers, types and images are upserted with the generic method, without
            // following any nested lists.
            timeEntryCache.SubCostcenter = CreateOrUpdate<SubCostcenter, SubCostcenterCache>(mapper, realm, timeEntry.SubCostcenter);
            timeEntryCache.Type = CreateOrUpdate<TimeEntryType, TimeEntryTypeCache>(mapper, realm, timeEntry.Type);
            timeEntryCache.Job = CreateOrUpdate(mapper, realm, timeEntry.Job);

            CreateOrUpdateList(mapper, realm, timeEntry.Images, timeEntryCache.Images, null);

            return timeEntryCache;
        }

        public static CompanyCache CreateOrUpdate(IMapper mapper, Realm realm, Company company)
        {
            if (company is null)
            {
                return null;
            }

            CompanyCache companyCache = CreateOrUpdate<Company, CompanyCache>(mapper, realm, company);

            // The method group resolves to the Costcenter overload, so each cost center's sub cost
            // centers are synced as well.
            CreateOrUpdateList(mapper, realm, company.Costcenters, companyCache.Costcenters, CreateOrUpdate);

            return companyCache;
        }

        public static CostcenterCache CreateOrUpdate(IMapper mapper, Realm realm, Costcenter costcenter)
        {
            if (costcenter is null)
            {
                return null;
            }

            CostcenterCache costcenterCache = CreateOrUpdate<Costcenter, CostcenterCache>(mapper, realm, costcenter);

            CreateOrUpdateList(mapper, realm, costcenter.SubCostcenters, costcenterCache.SubCostcenters, null);

            return costcenterCache;
        }

        public static AmendmentMessageCache CreateOrUpdate(IMapper mapper, Realm realm, AmendmentMessage amendmentMessage)
        {
            if (amendmentMessage is null)
            {
                return null;
            }

            return CreateOrUpdate<AmendmentMessage, AmendmentMessageCache>(mapper, realm, amendmentMessage);
        }

        public static AmendmentCache CreateOrUpdate(IMapper mapper, Realm realm, Amendment amendment)
        {
            if (amendment is null)
            {
                return null;
            }

            AmendmentCache amendmentCache = CreateOrUpdate<Amendment, AmendmentCache>(mapper, realm, amendment);

            amendmentCache.Costcenter = CreateOrUpdate(mapper, realm, amendment.Costcenter);
            amendmentCache.SubCostcenter = CreateOrUpdate<SubCostcenter, SubCostcenterCache>(mapper, realm, amendment.SubCostcenter);
            // The linked time entry goes through its full overload, which reaches on to its job
            // and that job's company, so one amendment write can touch many objects.
            amendmentCache.TimeEntry = CreateOrUpdate(mapper, realm, amendment.TimeEntry);
            amendmentCache.TimeEntryType = CreateOrUpdate<TimeEntryType, TimeEntryTypeCache>(mapper, realm, amendment.TimeEntryType);

            CreateOrUpdateList(mapper, realm, amendment.Messages, amendmentCache.Messages, CreateOrUpdate);

            return amendmentCache;
        }

        public static JobCache CreateOrUpdate(IMapper mapper, Realm realm, Job job)
        {
            if (job is null)
            {
                return null;
            }

            JobCache jobCache = CreateOrUpdate<Job, JobCache>(mapper, realm, job);

            // A null calendar or model gives a null link here, because those overloads return null
            // for null input.
            jobCache.HolidayCalendar = CreateOrUpdate(mapper, realm, job.HolidayCalendar);
            jobCache.WorkingTimeModel = CreateOrUpdate(mapper, realm, job.WorkingTimeModel);
            jobCache.Company = CreateOrUpdate(mapper, realm, job.Company);

            return jobCache;
        }

        public static WorkingTimeModelCache CreateOrUpdate(IMapper mapper, Realm realm, WorkingTimeModel workingTimeModel)
        {
            if (workingTimeModel is null)
            {
                return null;
            }

            WorkingTimeModelCache workingTimeModelCache = CreateOrUpdate<WorkingTimeModel, WorkingTimeModelCache>(mapper, realm, workingTimeModel);

            CreateOrUpdateList(mapper, realm, workingTimeModel.WorkingTimes, workingTimeModelCache.WorkingTimes, CreateOrUpdate);

            return workingTimeModelCache;
        }

        public static WorkingTimeCache CreateOrUpdate(IMapper mapper, Realm realm, WorkingTime workingTime)
        {
            if (workingTime is null)
            {
                return null;
            }

            WorkingTimeCache workingTimeCache = CreateOrUpdate<WorkingTime, WorkingTimeCache>(mapper, realm, workingTime);

            CreateOrUpdateList(mapper, realm, workingTime.ClockInOuts, workingTimeCache.ClockInOuts, null);

            return workingTimeCache;
        }

        public static HolidayCalendarCache CreateOrUpdate(IMapper mapper, Realm realm, HolidayCalendar holidayCalendar)
        {
            if (holidayCalendar is null)
            {
                return null;
            }

            HolidayCalendarCache holidayCalendarCache = CreateOrUpdate<HolidayCalendar, HolidayCalendarCache>(mapper, realm, holidayCalendar);

            CreateOrUpdateList(mapper, realm, holidayCalendar.Holidays, holidayCalendarCache.Holidays, CreateOrUpdate);

            return holidayCalendarCache;
        }

        public static HolidayCache CreateOrUpdate(IMapper mapper, Realm realm, Holiday holiday)
        {
            if (holiday is null)
            {
                return null;
            }

            return CreateOrUpdate<Holiday, HolidayCache>(mapper, realm, holiday);
        }

        /// <summary>
        /// Makes the cache list mirror the incoming list by id. Each incoming element is upserted,
        /// through factory when one is given and through the generic upsert otherwise, then linked
        /// if it is not already present. Afterwards, cache elements whose Id matches no incoming
        /// Guid string are unlinked. Example: the cache holds A and B and the incoming list holds B
        /// and C, so B is updated, C is added and A is dropped from the list. elements must not be
        /// null.
        /// </summary>
        public static void CreateOrUpdateList<TModel, TCacheModel>(IMapper mapper, Realm realm, IList<TModel> elements, IList<TCacheModel> dbElements, Func<IMapper, Realm, TModel, TCacheModel> factory)
            where TModel : IGuidModel
            where TCacheModel : RealmObject, IIdModel
        {
            foreach (TModel element in elements)
            {
                TCacheModel dbElement;
                if (factory != null)
                {
                    dbElement = factory(mapper, realm, element);
                }
                else
                {
                    dbElement = CreateOrUpdate<TModel, TCacheModel>(mapper, realm, element);
                }

                // Contains prevents a second link when the object is already in the list,
                // including when two incoming elements share one id.
                if (!dbElements.Contains(dbElement))
                {
                    dbElements.Add(dbElement);
                }
            }

            // ToList takes a snapshot, so removal does not change the collection being enumerated.
            // Removal only unlinks the object; the object itself stays in the realm.
            foreach (TCacheModel dbElement in dbElements.Where(model => elements.All(element => element.Id.ToString() != model.Id)).ToList())
            {
                dbElements.Remove(dbElement);
            }
        }

        /// <summary>
        /// Upserts one object by primary key. The Guid is turned into its string form and an
        /// existing cache object is looked up. Only if none exists is a new one created, given the
        /// id and added with update off. The mapper then writes onto the managed object, so the
        /// values land in the realm within the caller's transaction. Returns null for null input.
        /// </summary>
        public static TCacheModel CreateOrUpdate<TModel, TCacheModel>(IMapper mapper, Realm realm, TModel element)
            where TModel : IGuidModel
            where TCacheModel : RealmObject, IIdModel
        {
            if (element is null)
            {
                return null;
            }

            var id = element.Id.ToString();

            TCacheModel elementCache = realm.Find<TCacheModel>(id);
            if (elementCache is null)
            {
                elementCache = Activator.CreateInstance<TCacheModel>();
                // The id is set before Add because a primary key cannot be changed once the object
                // is managed.
                elementCache.Id = id;
                realm.Add(elementCache, false);
            }

            mapper.Map(element, elementCache);

            return elementCache;
        }

        /// <summary>
        /// Messages are deleted one by one before the amendment; the linked cost center, time entry
        /// and type are left untouched.
        /// </summary>
        public static void Delete(IMapper mapper, Realm realm, Amendment amendment)
        {
            foreach (AmendmentMessage amendmentMessage in amendment.Messages)
            {
                Delete<AmendmentMessage, AmendmentMessageCache>(realm, amendmentMessage);
            }

            Delete<Amendment, AmendmentCache>(realm, amendment);
        }

        /// <summary>
        /// Cascades through each cost center to its sub cost centers. Company and cost center must
        /// not be null, because their lists are iterated without a check.
        /// </summary>
        public static void Delete(Realm realm, Company company)
        {
            foreach (Costcenter costcenter in company.Costcenters)
            {
                Delete(realm, costcenter);
            }

            Delete<Company, CompanyCache>(realm, company);
        }

        public static void Delete(Realm realm, Costcenter costcenter)
        {
            foreach (SubCostcenter subCostcenter in costcenter.SubCostcenters)
            {
                Delete<SubCostcenter, SubCostcenterCache>(realm, subCostcenter);
            }

            Delete<Costcenter, CostcenterCache>(realm, costcenter);
        }

        /// <summary>
        /// Deletes the job's working-time model and holiday calendar with all their nested items,
        /// but not its company.
        /// </summary>
        public static void Delete(Realm realm, Job job)
        {
            Delete(realm, job.WorkingTimeModel);
            Delete(realm, job.HolidayCalendar);

            Delete<Job, JobCache>(realm, job);
        }

        /// <summary>
        /// Deletes only the entry itself; its images and linked objects stay.
        /// </summary>
        public static void Delete(Realm realm, TimeEntry timeEntry)
        {
            Delete<TimeEntry, TimeEntryCache>(realm, timeEntry);
        }

        /// <summary>
        /// Returns quietly on null, so a job without a working-time model can still be deleted.
        /// </summary>
        public static void Delete(Realm realm, WorkingTimeModel workingTimeModel)
        {
            if (workingTimeModel is null)
            {
                return;
            }

            foreach (WorkingTime workingTime in workingTimeModel.WorkingTimes)
            {
                Delete(realm, workingTime);
            }

            Delete<WorkingTimeModel, WorkingTimeModelCache>(realm, workingTimeModel);
        }

        public static void Delete(Realm realm, WorkingTime workingTime)
        {
            foreach (ClockInOut clockInOut in workingTime.ClockInOuts)
            {
                Delete<ClockInOut, ClockInOutCache>(realm, clockInOut);
            }

            Delete<WorkingTime, WorkingTimeCache>(realm, workingTime);
        }

        /// <summary>
        /// Uses the same null guard as the working-time model, for a job without a calendar.
        /// </summary>
        public static void Delete(Realm realm, HolidayCalendar holidayCalendar)
        {
            if (holidayCalendar is null)
            {
                return;
            }

            foreach (Holiday holiday in holidayCalendar.Holidays)
            {
                Delete(realm, holiday);
            }

            Delete<HolidayCalendar, HolidayCalendarCache>(realm, holidayCalendar);
        }

        public static void Delete(Realm realm, Holiday holiday)
        {
            Delete<Holiday, HolidayCache>(realm, holiday);
        }

        /// <summary>
        /// Null input and missing objects are ignored. Cache types that implement
        /// IDeletableCacheModel are only flagged Deleted with a UTC LastModified stamp, so they
        /// stay findable by id and still count in queries. Other types are removed from the realm
        /// outright.
        /// </summary>
        public static void Delete<TModel, TCacheModel>(Realm realm, TModel element)
            where TModel : IGuidModel
            where TCacheModel : RealmObject, IIdModel
        {
            if (element is null)
            {
                return;
            }

            var id = element.Id.ToString();

            TCacheModel elementCache = realm.Find<TCacheModel>(id);
            if (elementCache is null)
            {
                return;
            }

            if (elementCache is IDeletableCacheModel deletableElement)
            {
                deletableElement.Deleted = true;
                deletableElement.LastModified = DateTimeOffset.UtcNow;
            }
            else
            {
                realm.Remove(elementCache);
            }
        }
    }
}
