/*
 * Looks up the mobile services listed in the current context by service type, exposing IDs for
 * provider directory, eligibility, plan documents and messaging. Messaging prefers version 3 over
 * version 2, and its result is cached in static fields together with the service list it was read
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalneNix.Core;
using RalneNix.Models;

namespace RalneNix.AppShell.Helpers
{
	public static class ServiceHelper
	{
		private static MessageServiceValues _currentMessageService;
		private static IEnumerable<MobileService> _messageServiceSource;

		/// <summary>
		/// Each ID is null when no service of that type is listed; if several share a type, the
		/// first in list order wins.
		/// </summary>
		internal static Guid? ProvDirServiceId => GetService(MobileServiceType.ProviderDirectory)?.Service.ServiceID;
		internal static Guid? EligServiceId => GetService(MobileServiceType.Eligibility)?.Service.ServiceID;

		internal static Guid? MessageServiceId => GetCurrentMessageService().ServiceId;
		internal static int MessageServiceVersion => GetCurrentMessageService().Version;

		internal static Guid? PlanDocsServiceId => GetService(MobileServiceType.PlanDocuments)?.Service.ServiceID;

		private static (int Version, Guid? ServiceId) GetCurrentMessageService()
		{
			// Only a found ID is cached, and only for the services it was found in (a new
			// sign-in loads them again). When neither messaging version is listed, the lookup
			// repeats on every call and Version stays 0.
			if (!_currentMessageService.ServiceId.HasValue || _messageServiceSource != HxContext.Current.MobileServices)
			{
				// The list is kept by reference, and the check above compares references, so a new
				// list instance forces a fresh lookup even if its contents are equal.
				_messageServiceSource = HxContext.Current.MobileServices;
				_currentMessageService = default;
				_currentMessageService.ServiceId = GetService(MobileServiceType.MessagingV3)?.Service.ServiceID;
				if (_currentMessageService.ServiceId.HasValue)
					_currentMessageService.Version = 3;
				else
				{
					_currentMessageService.ServiceId = GetService(MobileServiceType.MessagingV2)?.Service.ServiceID;
					if (_currentMessageService.ServiceId.HasValue)
						_currentMessageService.Version = 2;
				}
			}

			return (_currentMessageService.Version, _currentMessageService.ServiceId);
		}

		public static MobileService GetService(MobileServiceType serviceType)
			=> HxContext.Current.MobileServices.FirstOrDefault(x => x.ServiceType == serviceType);

		public static IEnumerable<MobileService> GetServices(MobileServiceType serviceType)
			=> HxContext.Current.MobileServices.Where(x => x.ServiceType == serviceType);

		public static bool HasService(MobileServiceType serviceType)
			=> HxContext.Current.MobileServices.Any(x => x.ServiceType == serviceType);

		/// <summary>
		/// A mutable struct held in a static field, so the field assignments above change the cache
		/// in place; its default has no ID and version 0.
		/// </summary>
		private struct MessageServiceValues
		{
			public int Version;
			public Guid? ServiceId;
		}
	}
}
