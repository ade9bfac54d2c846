/*
 * Registers AutoMapper maps between the amendment domain models and their cache counterparts, in
 * both directions. Maps into the cache check their configuration against source members, fill the
 * message user through a custom resolver and leave Id and the relation members alone. Maps back to
 * the domain check against destination members instead, so every domain property must find a
 * match.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Mappings.Resolvers;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
	internal sealed class AmendmentMap : IMapCreator
	{
		public void CreateMap(IProfileExpression mapper)
		{
			mapper.CreateMap<AmendmentMessage, AmendmentMessageCache>(MemberList.Source)
				.ForMember(cache => cache.User, opt => opt.MapFrom<AmendmentMessageUserInfoResolver>())
				.ForMember(cache => cache.Id, opt => opt.Ignore());
			// Because Id and the relations are ignored, mapping an amendment onto an existing
			// cache object leaves those members exactly as they were.
			mapper.CreateMap<Amendment, AmendmentCache>(MemberList.Source)
				.ForMember(cache => cache.Id, opt => opt.Ignore())
				.ForMember(cache => cache.Costcenter, opt => opt.Ignore())
				.ForMember(cache => cache.SubCostcenter, opt => opt.Ignore())
				.ForMember(cache => cache.TimeEntry, opt => opt.Ignore())
				.ForMember(cache => cache.TimeEntryType, opt => opt.Ignore())
				.ForMember(cache => cache.Messages, opt => opt.Ignore());

			mapper.CreateMap<AmendmentMessageCache, AmendmentMessage>(MemberList.Destination);
			mapper.CreateMap<AmendmentCache, Amendment>(MemberList.Destination);
		}
	}
}
