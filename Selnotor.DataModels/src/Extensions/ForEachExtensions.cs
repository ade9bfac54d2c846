/*
 * Collects every model object reachable from one or more roots by following child lists. The
 * single-root method walks breadth-first: Company to Costcenters to SubCostcenters, Job to its
 * WorkingTimeModel to WorkingTimes to ClockInOuts, and Amendment to its Messages. Other
 * references, such as Job.Company or Job.HolidayCalendar, are not followed. The three collection
 * overloads behave the same: each runs the single-root walk per root and concatenates the results
 * into one list.
 */
using System.Collections.Generic;
using System.Linq;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Extensions
{
    public static class ForEachExtensions
    {
        /// <summary>
        /// Each root's result has no duplicates, but the list is not checked across roots, so an
        /// object reachable from two roots appears twice. A null roots argument throws when the
        /// foreach starts.
        /// </summary>
        public static IEnumerable<ModelBase> GetAllObjects<TModelType>(this IEnumerable<TModelType> roots) where TModelType : ModelBase
        {
            var items = new List<ModelBase>();
            foreach (var root in roots) { items.AddRange(root.GetAllObjects()); }
            return items;
        }

        public static IEnumerable<ModelBase> GetAllObjects<TModelType>(this TModelType[] roots) where TModelType : ModelBase
        {
            var items = new List<ModelBase>();
            foreach (var root in roots) { items.AddRange(root.GetAllObjects()); }
            return items;
        }

        public static IEnumerable<ModelBase> GetAllObjects<TModelType>(this List<TModelType> roots) where TModelType : ModelBase
        {
            var items = new List<ModelBase>();
            foreach (var root in roots) { items.AddRange(root.GetAllObjects()); }
            return items;
        }

        public static IEnumerable<ModelBase> GetAllObjects<TModelType>(this TModelType root)
            where TModelType : ModelBase
        {
            // Example: a Company with two Costcenters, each with one SubCostcenter, is visited as
            // the company, then both costcenters, then both sub costcenters, giving five objects.
            var queue = new Queue<ModelBase>();
            queue.Enqueue(root);

            // The HashSet uses ModelBase equality, so two instances with the same Id and runtime
            // type are kept once. A null root or null list entry is stored as null and has no
            // children.
            var items = new HashSet<ModelBase>();
            while (queue.Any())
            {
                var current = queue.Dequeue();

                items.Add(current);

                // Only one branch runs per object, chosen by runtime type; any other type is added
                // with no children. Each branch enqueues children of a type further down the
                // chain, so the walk ends even though visited objects are not skipped.
                if (current is Company company)
                {
                    if (company.Costcenters != null)
                        foreach (var costcenter in company.Costcenters)
                            queue.Enqueue(costcenter);
                }
                else if (current is Costcenter costcenter)
                {
                    if (costcenter.SubCostcenters != null)
                        foreach (var subCostcenter in costcenter.SubCostcenters)
                            queue.Enqueue(subCostcenter);
                }

                else if (current is Job job)
                {
                    if (job.WorkingTimeModel != null)
                        queue.Enqueue(job.WorkingTimeModel);
                }
                else if (current is WorkingTimeModel workingTimeModel)
                {
                    if (workingTimeModel.WorkingTimes != null)
                        foreach (var workingTime in workingTimeModel.WorkingTimes)
                            queue.Enqueue(workingTime);
                }
                else if (current is WorkingTime workingTime)
                {
                    if (workingTime.ClockInOuts != null)
                        foreach (var clockInOut in workingTime.ClockInOuts)
                            queue.Enqueue(clockInOut);
                }
                else if (current is Amendment amendment)
                {
                    if (amendment.Messages != null)
                        foreach (var message in amendment.Messages)
                            queue.Enqueue(message);
                }
            }

            return items;
        }
    }
}
