using AutoMapper;
using MvvmCross;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings.Resolvers
{
    /// <summary>
    /// Resolves the user of an amendment message to the user already cached
    /// in Realm, or maps a new cached user if none exists yet
    /// </summary>
    sealed internal class AmendmentMessageUserInfoResolver : IValueResolver<AmendmentMessage, AmendmentMessageCache, UserInfoCache>
    {
        public UserInfoCache Resolve(AmendmentMessage source, AmendmentMessageCache destination, UserInfoCache destMember, ResolutionContext context)
        {
            // A message without a user gets no cached user.
            if (source.User == null)
            {
                return null;
            }

            var rds = Mvx.IoCProvider.Resolve<IRealmIODatabaseService>();

            using (var session = rds.OpenSession())
            {
                // Looks up by Username as primary key so an already cached user is reused instead of
                // mapped again, avoiding a second object with the same key.
                var existing = session.Realm.Find<UserInfoCache>(source.User.Username);

                if (existing == null)
                {
                    // Only a user not yet cached is mapped as a new object.
                    return context.Mapper.Map<UserInfoCache>(source.User);
                }
                else
                {
                    return existing;
                }
            }
        }
    }
}
