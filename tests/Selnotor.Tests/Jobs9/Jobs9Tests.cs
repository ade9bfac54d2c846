using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Selnotor.Shared.Contracts.API.Messages;
using Selnotor.Tests.BusinessLayer;
using Selnotor.Tests.Jobs;
using Xunit;

namespace Selnotor.Tests.Jobs9
{
    /// <summary>Issue 9's jobs, each run as a user gives them on the phone stand-in against the server stand-in.</summary>
    public sealed class Jobs9Tests
    {
        [Fact]
        public async Task AmendmentsAreListedShownAcceptedAndRejected()
        {
            await using var run = await PhoneRun.Start();
            run.LogIn();
            var screen = run.Do("menu nav_settings", "tap pref_fullSync", "wait 1", "menu nav_amendment");
            // Waits for a second amendment row; the menu item shows a count of two.
            screen = run.Until(s => s.Contains("[1] "));
            Assert.Contains("nav_amendment \"Amendments\" (2)", screen);
            Assert.Contains("07:30 | 16:00 | 08:00", screen);

            screen = run.Do("item rvAmendments 0");
            // The detail lists the old entry with 8 hours and the new one with 7.5.
            Assert.Matches(@"amendmentOld MvxRecyclerView\s+\[0\] .* \| 8 \|", screen);
            Assert.Matches(@"amendmentNew MvxRecyclerView\s+\[0\] .* \| 7.5 \|", screen);
            Assert.Contains("Laut Baustellenbuch Beginn erst um 08:00", screen);
            // Accepting asks for confirmation first.
            Assert.Contains("dialog \"Accept amendment\"", run.Do("tap accept"));
            screen = run.Do("answer yes");
            Assert.Contains("toast \"Amendment accepted\"", screen);
            // After accepting, only one amendment row remains.
            Assert.DoesNotContain("[1] ", screen);

            // Rejecting with no text and pressing OK gives an error, so a reason is required;
            // cancel then closes the dialog.
            run.Do("item rvAmendments 0", "tap reject", "answer ok");
            Assert.Contains("error \"", run.Do());
            Assert.DoesNotContain("dialog", run.Do("answer cancel"));
            screen = run.Do("tap reject", "type text_box Beginn war 07:00.", "answer ok");
            Assert.Contains("toast \"Amendment rejected\"", screen);
            Assert.DoesNotContain("[0] ", screen);

            // Waits until both answers have reached the server.
            await AppHost.Until(() => run.Server(u => u.Amendments.Count(a => a.Status != AmendmentStatus.Open)) == 2);
            var answered = run.Server(u => u.Amendments.Where(a => a.Status != AmendmentStatus.Open).ToArray());
            // Sorting by enum value, the expected array relies on Accepted ordering before
            // Rejected.
            Assert.Equal(new[] { AmendmentStatus.Accepted, AmendmentStatus.Rejected }, answered.Select(a => a.Status).OrderBy(s => s));
            // The reason typed when rejecting arrives as the amendment's last message.
            Assert.Equal("Beginn war 07:00.", answered.Single(a => a.Status == AmendmentStatus.Rejected).Messages.Last().Text);
            var accepted = answered.Single(a => a.Status == AmendmentStatus.Accepted);
            // Accepting changed the entry on the server to 7.5 hours with a 0.5 break.
            Assert.Equal((7.5m, 0.5m), run.Server(u => u.TimeEntries.Where(e => e.Id == accepted.TimeEntryId).Select(e => (e.Duration, e.Breaks)).Single()));
        }

        [Fact]
        public async Task PushOfAnAmendmentDownloadsItAndItsNotificationOpensTheList()
        {
            await using var run = await PhoneRun.Start();
            run.LogIn();
            run.Do("menu nav_settings", "tap pref_fullSync");
            Assert.Contains("(2)", run.Until(s => s.Contains("(2)")));
            // A third amendment, one hour shorter, is based on an existing entry.
            var entry = run.User.TimeEntries.Single(e => e.Comment == "Schalung Erdgeschoss");
            lock (run.Store)
                run.User.Amendments.Add(new Amendment
                {
                    Id = Guid.NewGuid(), Status = AmendmentStatus.Open, StartTime = entry.StartTime, EndTime = entry.EndTime.AddHours(-1), TimeEntryId = entry.Id,
                    TimeEntryTypeId = entry.TypeId, CostcenterId = entry.CostcenterId, SubcostcenterId = entry.SubcostcenterId, Messages = new List<AmendmentMessage>()
                });
            // The app listens for pushes from 10 s after its start.
            run.Do("wait 9", "push NotificationType=Amendment User=mmueller Badge=1 Ids=x Title=\"New amendment\" Body=\"Please check\"");
            // The push brings the count to three and shows a notification.
            var screen = run.Until(s => s.Contains("(3)") && s.Contains("notification "));
            Assert.Contains("(3)", screen);
            Assert.Contains("notification 0 \"New amendment\" \"Please check\"", screen);

            run.Do("notification 0");
            // Opening the notification shows the amendments screen with a third row and removes
            // the notification.
            screen = run.Until(s => s.Contains("[2] "));
            Assert.Contains("activity DrawerView \"Amendments\"", screen);
            Assert.DoesNotContain("notification 0", screen);

            // The notification's request is taken once: coming back from a rapport keeps the calendar.
            Assert.Contains($"activity DrawerView \"{DateTime.Today:Y}\"", run.Do("menu nav_calendar", "tap fab_add_rapport", "back"));
        }

        [Fact]
        public async Task MonthOverviewShowsTheHoursAndFetchesTheReport()
        {
            await using var run = await PhoneRun.Start();
            run.LogIn();
            run.Do("menu nav_settings", "tap pref_fullSync", "wait 1", "menu nav_home");
            // 07:30-16:00 with half an hour break against the job's 07:30-16:00 working time.
            var day = run.User.TimeEntries.Single(e => e.Comment == "Bewehrung Decke").StartTime.Date;
            // Row columns are date, target, actual and difference. 07:30 to 16:00 gives a target
            // of 08:30, the break leaves 08:00 actual, and the difference is -00:30, while a day
            // still ahead shows 00:00.
            var row = $"{day:d} | 08:30 | 08:00 | {(day > DateTime.Now ? "00:00" : "-00:30")}";
            var screen = run.Until(s => s.Contains(row));
            Assert.Contains(row, screen);
            Assert.Contains($"\"{DateTime.Today:Y}\"", screen);
            var sums = new[] { "target_sum", "actual_sum", "difference_sum" }.Select(id => Hours(screen, id)).ToArray();
            // The footer's difference sum must equal actual minus target.
            Assert.Equal(sums[1] - sums[0], sums[2]);

            run.Do("menu action_previousmonth");
            // The previous month loads in the background; the screen is read again until no
            // progress indicator shows.
            screen = run.Until(s => !s.Contains("progress "));
            Assert.Contains($"\"{DateTime.Today.AddMonths(-1):Y}\"", screen);
            Assert.DoesNotContain(row, screen);
            run.Do("menu action_nextmonth");
            Assert.Contains(row, run.Until(s => s.Contains(row)));

            // The report lands in the Download folder under external, named with the year and the
            // month without padding.
            var pdf = Path.Combine(run.Folder, "external", "Download", $"selnotor-timereport-{DateTime.Today.Year}-{DateTime.Today.Month}.pdf");
            run.Do("menu action_showPdf");
            Assert.Contains("opened " + pdf, run.Until(s => s.Contains("opened ")));
            // The file's content must start with the PDF signature.
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));

            // With the server stopped, fetching the report fails and a dialog titled Report
            // appears.
            await run.StopServer();
            run.Do("menu action_showPdf");
            Assert.Contains("dialog \"Report\"", run.Until(s => s.Contains("dialog ")));
        }

        [Fact]
        public async Task SettingsSyncFullyAndAboutShowsTheVersion()
        {
            await using var run = await PhoneRun.Start();
            run.LogIn();
            Assert.Contains("(0)", run.Do("menu nav_settings"));
            // Joining both screens lets the count of two be found whether it shows at once or only
            // later.
            Assert.Contains("(2)", run.Do("tap pref_fullSync") + run.Until(s => s.Contains("(2)")));
            Assert.Contains("version TextView \"1.0\"", run.Do("tap pref_about_btn"));
        }

        [Fact]
        public async Task StoredLoginIsRefreshedUntilItExpiresOrTheUserLogsOut()
        {
            await using var run = await PhoneRun.Start();
            var screen = run.LogIn();
            Assert.Contains("activity DrawerView", screen);
            // The drawer shows the user's full name after logging in.
            Assert.Contains("drawer_fullname TextView \"Max Müller\"", screen);
            run.Quit();

            // Only a login refreshed with the stored token syncs this soon (a new login syncs a minute later).
            Assert.Contains("activity DrawerView", run.Launch());
            Assert.Contains("(2)", run.Until(s => s.Contains("(2)")));
            run.Quit();

            // The app's settings are a flat JSON object of strings under its folder.
            var settings = Path.Combine(run.Folder, "shared_prefs", "settings.json");
            var stored = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(settings));
            // A last refresh 31 days ago makes the stored login expire, so the next launch shows
            // the login form.
            stored["secured_last_refresh"] = DateTime.UtcNow.AddDays(-31).ToString("o");
            File.WriteAllText(settings, JsonSerializer.Serialize(stored));
            Assert.Contains("activity LoginView", run.Launch());

            // Logging in and then out returns to login and removes the refresh token from the
            // settings.
            Assert.Contains("activity LoginView", run.Do("type password Hafen-2024", "tap login", "menu nav_logout"));
            Assert.DoesNotContain("secured_refresh_token", File.ReadAllText(settings));

            // A stored token the server refuses logs the user out at the next start.
            run.Do("type username mmueller", "type password Hafen-2024", "tap login");
            run.Quit();
            stored = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(settings));
            // With a token the server does not know, the launch is followed until the login screen
            // appears, and the token is then gone from the settings.
            stored["secured_refresh_token"] = "unbekannt";
            File.WriteAllText(settings, JsonSerializer.Serialize(stored));
            run.Launch();
            Assert.Contains("activity LoginView", run.Until(s => s.Contains("activity LoginView")));
            Assert.DoesNotContain("secured_refresh_token", File.ReadAllText(settings));
        }

        private static TimeSpan Hours(string screen, string id)
        {
            // Finds the line that starts with the id and a space, and takes the text inside its
            // first pair of quotes.
            var text = screen.Split('\n').Single(l => l.Trim().StartsWith(id + " ")).Split('"')[1];
            var parts = text.TrimStart('-').Split(':').Select(int.Parse).ToArray();
            // The sign comes from the leading dash and the parts from the digits, so "-01:30"
            // gives minus one hour thirty.
            return (text.StartsWith("-") ? -1 : 1) * new TimeSpan(parts[0], parts[1], 0);
        }
    }
}
