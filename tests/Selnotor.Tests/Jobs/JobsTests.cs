using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SelnotorServer;
using Selnotor.Shared.Contracts.API.Messages;
using Selnotor.Tests.BusinessLayer;
using SkiaSharp;
using Xunit;

namespace Selnotor.Tests.Jobs
{
    /// <summary>The time entry jobs as a user does them on the phone stand-in, from the app's start; new entries go to a day of the previous month.</summary>
    public sealed class JobsTests
    {
        /// <summary>
        /// The first Tuesday of the previous month, so Day and Day+1 are weekdays of the same
        /// month, both in the past.
        /// </summary>
        private static readonly DateTime Day = PreviousMonth(DayOfWeek.Tuesday);
        /// <summary>
        /// Id of the seeded entry, shared by all tests of the class, so a test can find that entry
        /// on the server after editing or deleting it.
        /// </summary>
        private static readonly Guid Known = Guid.NewGuid();

        [Fact]
        public async Task Sync_BringsTheServersEntriesAndUploadsWhatWasMadeOffline()
        {
            await using var run = await PhoneRun.Calendar(Seed);
            run.Do($"date {Day:yyyy-MM-dd}");
            // Waits for the seeded entry to show as row 0 of the day's list with its job, type and
            // times.
            run.Until(s => s.Contains("[0] Hausbau Nord GmbH (Arbeitszeit) | 07:30 | 16:00"));

            // The new rapport takes the cost centres of the day before; Back leaves the settings, then the drawer (the login stays below it) before the network comes back.
            var screen = run.Do("network off", $"date {Day.AddDays(1):yyyy-MM-dd}", "tap fab_add_rapport", "type comment offline", "menu save", "back", "back");
            // The login screen together with the save toast shows the rapport was saved while
            // offline.
            Assert.Contains("activity LoginView", screen);
            Assert.Contains("toast \"Rapport saved\"", screen);
            // While the network is off nothing reaches the server.
            Assert.False(run.Server(u => u.TimeEntries.Any(e => e.Comment == "offline")));
            run.Do("network on");
            // Once the network is back, the upload must arrive with the seeded entry's sub cost
            // centre, which the new rapport took from the day before.
            await AppHost.Until(() => run.Server(u => u.TimeEntries.Any(e => e.Comment == "offline" && e.SubcostcenterId == u.TimeEntries.Single(k => k.Id == Known).SubcostcenterId)));
        }

        [Fact]
        public async Task Calendar_ShowsMonthOrWeekTheChosenDaysEntriesAndHolidays()
        {
            await using var run = await PhoneRun.Calendar(Seed);
            // The week and month menu items switch the calendar, visible in its printed mode.
            Assert.Contains("RadCalendarView Week", run.Do("menu action_week_view"));
            Assert.Contains("RadCalendarView Month", run.Do("menu action_month_view"));
            var screen = run.Do($"date {Day:yyyy-MM-dd}");
            // Choosing Day sets the title to Day's month-and-year text and shows the week view
            // with Day selected.
            Assert.Contains($"activity DrawerView \"{Day:Y}\"", screen);
            Assert.Contains($"RadCalendarView Week {Day:yyyy-MM-dd} selected {Day:yyyy-MM-dd}", screen);
            // Row columns are job, type, start, end, duration, cost centre and sub cost centre;
            // 07:30 to 16:00 less the half-hour break gives 08:00.
            run.Until(s => s.Contains("[0] Hausbau Nord GmbH (Arbeitszeit) | 07:30 | 16:00 | 08:00 | Baustelle Hafenstraße | Rohbau"));
            run.Do($"date {DateTime.Today.Year}-12-25");
            // The holiday on that date in the current year shows as its own coloured text line.
            run.Until(s => s.Contains($"text #C62828: {DateTime.Today.Year}-12-25{Environment.NewLine}"));
            // Today goes back to the current date in week view.
            Assert.Contains($"RadCalendarView Week {DateTime.Today:yyyy-MM-dd} selected {DateTime.Today:yyyy-MM-dd}", run.Do("menu action_today"));
        }

        [Fact]
        public async Task NewRapport_IsValidatedSavedWithItsDurationAndUploaded()
        {
            // No seed, so there is no earlier cost centre to copy and the first save fails
            // validation.
            await using var run = await PhoneRun.Calendar();
            // A cancelled date picker keeps the times.
            var screen = run.Do($"date {Day:yyyy-MM-dd}", "tap fab_add_rapport", "tap date", "back", "menu save");
            // The form opens with the job and the times 07:30 to 16:00 filled in.
            Assert.Contains("job TextView \"Hausbau Nord GmbH\"", screen);
            Assert.Contains("from_time Button \"07:30\"", screen);
            Assert.Contains("to_time Button \"16:00\"", screen);
            Assert.Contains("dialog \"Rapport not valid\" \"Choose a cost centre.\" [OK]", screen);

            var day = Day.AddDays(1);
            // The times 06:50 and 15:10 are widened to quarter hours on save, the start down to
            // 06:45 and the end up to 15:15. The resulting 8.5 hours minus a 0.75 break gives
            // 7.75, shown as 07:45.
            screen = run.Do("answer OK", "item costcenter 1", "item subcostcenter 2", "tap date", $"date {day:yyyy-MM-dd}", "tap from_time", "time 06:50",
                            "tap to_time", "time 15:10", "type comment Decke betoniert", "menu save", $"date {day:yyyy-MM-dd}");
            Assert.Contains("toast \"Rapport saved\"", screen);
            run.Until(s => s.Contains("[0] Hausbau Nord GmbH (Arbeitszeit) | 06:45 | 15:15 | 07:45 | Baustelle Hafenstraße | Rohbau"));
            // Start and end are compared in local time against the chosen day, and Duration and
            // Breaks must match the rounded span.
            await AppHost.Until(() => run.Server(u => u.TimeEntries.Any(e => e.Comment == "Decke betoniert" && e.StartTime.ToLocalTime() == day.AddHours(6.75)
                                                                             && e.EndTime.ToLocalTime() == day.AddHours(15.25) && e.Duration == 7.75m && e.Breaks == 0.75m)));
            // Exactly one server entry lies in Day's month, the one saved here.
            Assert.Equal(1, run.Server(u => u.TimeEntries.Count(e => e.StartTime.Month == Day.Month)));
        }

        [Fact]
        public async Task OpenedEntry_IsEditedAndDeleted()
        {
            await using var run = await PhoneRun.Calendar(Seed);
            run.Do($"date {Day:yyyy-MM-dd}");
            run.Until(s => s.Contains("| 07:30 | 16:00 |"));
            // Opens row 0, changes the comment and the end time, then saves.
            run.Do("item calendar_recycler_view 0", "type comment geändert", "tap to_time", "time 17:00", "menu save");
            // The edit must change the entry with the Known id, not add another.
            await AppHost.Until(() => run.Server(u => u.TimeEntries.Any(e => e.Id == Known && e.Comment == "geändert" && e.EndTime.ToLocalTime() == Day.AddHours(17))));

            var screen = run.Do("item calendar_recycler_view 0", "menu delete");
            Assert.Contains("dialog \"Delete\" \"Delete this entry?\" [Yes] [No]", screen);
            screen = run.Do("answer Yes");
            Assert.Contains("toast \"Rapport deleted\"", screen);
            // After deleting, no row with the edited times remains.
            Assert.DoesNotContain("| 07:30 | 17:00 |", screen);
            await AppHost.Until(() => run.Server(u => u.TimeEntries.All(e => e.Id != Known)));
        }

        [Fact]
        public async Task NewAbsence_HasOnlyAbsenceTypesItsRulesAndIsUploaded()
        {
            await using var run = await PhoneRun.Calendar();
            // A new absence has no type yet, so saving fails validation.
            var screen = run.Do($"date {Day:yyyy-MM-dd}", "tap fab_add_absence", "menu save");
            // The type list holds a prompt and then two types. The newlines are replaced by
            // Environment.NewLine because PhoneRun rebuilds each screen with AppendLine.
            Assert.Contains("*[0] Choose a type\n    [1] Urlaub\n    [2] Krankheit\n  comment".Replace("\n", Environment.NewLine), screen);
            // The absence form has no cost centre field.
            Assert.DoesNotContain("costcenter", screen);
            Assert.Contains("dialog \"Absence not valid\" \"Choose a type.\" [OK]", screen);
            // With a type chosen, an end date a day before the start fails the ordering rule.
            Assert.Contains("dialog \"Absence not valid\" \"The end must be after the start.\"", run.Do("answer OK", "item type 1", "tap to_date", $"date {Day.AddDays(-1):yyyy-MM-dd}", "menu save"));
            // Cancelled date pickers keep the start and end.
            Assert.Contains("toast \"Absence saved\"", run.Do("back", "tap from_date", "back", "tap to_date", "back", "tap to_date", $"date {Day.AddDays(1):yyyy-MM-dd}", "menu save"));
            // The uploaded absence has the type picked from the list, a start at 07:30 on Day, an
            // end at 16:00 the next day, and no cost centre (null or empty both pass).
            await AppHost.Until(() => run.Server(u => u.TimeEntries.Any(e => e.TypeId == u.Tenant.TimeEntryTypes.Single(t => t.Description == "Urlaub").Id
                                                                             && e.StartTime.ToLocalTime() == Day.AddHours(7.5) && e.EndTime.ToLocalTime() == Day.AddDays(1).AddHours(16)
                                                                             && (e.CostcenterId ?? Guid.Empty) == Guid.Empty)));
        }

        [Fact]
        public async Task Pictures_AreResizedShownUploadedAndRemoved()
        {
            await using var run = await PhoneRun.Calendar();
            // A landscape 2400x1600 image is taken by camera and a portrait 1200x2000 one is
            // chosen from files.
            var screen = run.Do($"date {Day:yyyy-MM-dd}", "tap fab_add_rapport", "item costcenter 1", "item subcostcenter 1",
                                "tap fab_take_picture", "picture " + Picture(run.Folder, 2400, 1600), "tap fab_choose_picture", "picture " + Picture(run.Folder, 1200, 2000));
            // The longest side is scaled to 1024 keeping the ratio. So 1600 × 1024 / 2400 = 682.67
            // is shown as 682, and 1200 × 1024 / 2000 = 614.4 as 614.
            Assert.Contains("image 1024x682 | Remove", screen);
            Assert.Contains("image 614x1024 | Remove", screen);
            run.Do("menu save");
            await AppHost.Until(() => run.Server(u => u.TimeEntries.Any(e => e.Images.Count == 2) && u.Tenant.Files.Count == 2));
            // Decoding the uploaded files and comparing widths shows the resized images were sent,
            // not the originals.
            Assert.Equal(new[] { 614, 1024 }, run.Server(u => u.Tenant.Files.Values.Select(f => SKBitmap.Decode(f.Data).Width).OrderBy(w => w).ToArray()));

            screen = run.Do($"date {Day:yyyy-MM-dd}", "item calendar_recycler_view 0", "tap remove_picture", "answer Yes", "menu save");
            Assert.Contains("toast \"Rapport saved\"", screen);
            // The server keeps one image and only that image's file.
            await AppHost.Until(() => run.Server(u => u.TimeEntries.Any(e => e.Images.Count == 1 && u.Tenant.Files.Keys.Single() == e.Images[0].Id)));

            // A picture taken and removed again is stored as deleted, so it stays deleted after a restart.
            run.Do("tap fab_add_rapport", "tap fab_take_picture", "picture " + Picture(run.Folder, 800, 600), "tap remove_picture", "answer Yes", "back");
            // Leaving the form must leave no file with the lock extension in the app's files
            // folder.
            Assert.Empty(Directory.GetFiles(Path.Combine(run.Folder, "files"), "*.cacheLocked"));
        }

        /// <summary>A rapport on the server on Day, as the seeded ones.</summary>
        private static void Seed(Account user)
        {
            // Takes job, type and cost centres from the first server entry that has a sub cost
            // centre, so the seeded entry fits the user's data.
            var seed = user.TimeEntries.First(e => e.SubcostcenterId != null);
            user.TimeEntries.Add(new TimeEntry
            {
                Id = Known, JobId = seed.JobId, TypeId = seed.TypeId, CostcenterId = seed.CostcenterId, SubcostcenterId = seed.SubcostcenterId,
                StartTime = Day.AddHours(7.5), EndTime = Day.AddHours(16), Duration = 8, Breaks = 0.5m, Comment = "", Images = new List<FileInformation>()
            });
        }

        /// <summary>
        /// Starts at the first of the previous month and steps forward to the given weekday, its
        /// first occurrence: if that month begins on a Friday, four steps reach the Tuesday.
        /// </summary>
        private static DateTime PreviousMonth(DayOfWeek weekday)
        {
            var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            while (day.DayOfWeek != weekday) day = day.AddDays(1);
            return day;
        }

        /// <summary>
        /// Writes a teal PNG of the given size into folder and returns its path; the file is named
        /// by size, so a second call with the same size overwrites the first.
        /// </summary>
        private static string Picture(string folder, int width, int height)
        {
            var path = Path.Combine(folder, $"{width}x{height}.png");
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(SKColors.Teal);
            using (var file = File.Create(path)) bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            return path;
        }
    }
}
