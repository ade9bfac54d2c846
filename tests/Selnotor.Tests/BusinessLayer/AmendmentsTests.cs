/*
 * For each answer, logs in, syncs, answers the first open amendment on the phone through
 * IAmendmentsService, and checks that the open count drops from two to one. After a sync run, the
 * server must report the same status, with the user's message only for a rejection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    public sealed class AmendmentsTests : AppTest
    {
        [Theory]
        [InlineData(AmendmentStatus.Accepted)]
        [InlineData(AmendmentStatus.Rejected)]
        public async Task AnsweredAmendmentIsNoLongerOpenAndReachesTheServer(AmendmentStatus answer)
        {
            await Host.Login();
            await SyncTests.Sync(Host);
            var service = Host.Resolve<IAmendmentsService>();
            Assert.Equal(2, await service.OpenCount());

            var amendment = (await service.GetOpen()).First();
            amendment.Status = answer;
            if (answer == AmendmentStatus.Rejected)
            {
                // Only a rejection carries a message. The server's reject endpoint adds it to the
                // amendment, while accept sends ids only, so no message reaches the server then.
                amendment.Messages.Add(new AmendmentMessage
                {
                    Id = Guid.NewGuid(), Date = DateTime.UtcNow, Text = "Beginn war 07:30.", Direction = MessageDirection.UserToController,
                    User = new UserInfo { Username = AppHost.Username, DisplayName = AppHost.Username, UserType = UserType.Normal }
                });
            }
            // Save stores the changed status locally, which alone removes the amendment from the
            // open ones.
            await service.Save(amendment);

            Assert.Equal(1, await service.OpenCount());
            // The sync run is what sends the answer; the server is then read back directly through
            // the web repository.
            await Host.Resolve<ISyncService>().Run();
            var onServer = (await Host.Resolve<IWebRepository<Amendment>>().RequestData()).Single(a => a.Id == amendment.Id);
            Assert.Equal(answer, onServer.Status);
            Assert.Equal(answer == AmendmentStatus.Rejected, onServer.Messages.Any(m => m.Text == "Beginn war 07:30."));
        }
    }
}
