// Stand-in for Xamarin.Forms: MessagingCenter (subscriptions keyed by message, sender type and argument type).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
	public static class MessagingCenter
	{
		/// <summary>
		/// This holds the subscriber and callback strongly, keeping them alive until Unsubscribe.
		/// Xamarin.Forms holds subscribers weakly and drops collected ones.
		/// </summary>
		class Subscription
		{
			public string Message;
			public Type SenderType;
			public Type ArgsType;
			public object Subscriber;
			public Action<object, object> Callback;
		}

		static readonly List<Subscription> Subscriptions = new List<Subscription>();

		static void Add(object subscriber, string message, Type senderType, Type argsType, Action<object, object> callback)
		{
			lock (Subscriptions)
				Subscriptions.Add(new Subscription { Subscriber = subscriber, Message = message, SenderType = senderType, ArgsType = argsType, Callback = callback });
		}

		static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
		{
			List<Subscription> matching;
			lock (Subscriptions)
				matching = Subscriptions.Where(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType).ToList();
			// A callback unsubscribed by an earlier callback of the same send still runs here.
			// Xamarin.Forms first checks that each one is still subscribed.
			foreach (var subscription in matching)
				subscription.Callback(sender, args);
		}

		static void Remove(object subscriber, string message, Type senderType, Type argsType)
		{
			lock (Subscriptions)
				Subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.SenderType == senderType && s.ArgsType == argsType);
		}

		public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
		{
			Add(subscriber, message, typeof(TSender), null, (sender, args) =>
			{
				if (source == null || source == sender)
					callback((TSender)sender);
			});
		}

		public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
		{
			Add(subscriber, message, typeof(TSender), typeof(TArgs), (sender, args) =>
			{
				if (source == null || source == sender)
					callback((TSender)sender, (TArgs)args);
			});
		}

		public static void Send<TSender>(TSender sender, string message) where TSender : class
		{
			Deliver(sender, message, typeof(TSender), null, null);
		}

		public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
		{
			Deliver(sender, message, typeof(TSender), typeof(TArgs), args);
		}

		public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
		{
			Remove(subscriber, message, typeof(TSender), null);
		}

		public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
		{
			Remove(subscriber, message, typeof(TSender), typeof(TArgs));
		}
	}
}
