// Stand-in for the store's in-app billing (Billing): no payment can happen here, so every product answers unpaid, except those a test marked with its own call.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Billing
{
	public static class Store
	{
		static readonly HashSet<string> s_PaidForTest = new HashSet<string>();

		static bool IsPaid(string productId)
		{
			return productId != null && s_PaidForTest.Contains(productId);
		}

		/// Answers (asynchronously) whether the product is paid after the purchase.
		public static void Purchase(string productId, Action<bool> answer)
		{
			Debug.Log("[Billing] Purchase " + productId);
			SocialService.Answer(answer, () => {
				bool l_bPaid = IsPaid(productId);
				Debug.Log("[Billing] " + productId + (l_bPaid ? " paid" : " unpaid"));
				return l_bPaid;
			});
		}

		/// Test only: the product counts as paid from now on.
		public static void SetPaidForTest(string productId)
		{
			s_PaidForTest.Add(productId);
		}

		/// Test only: every product unpaid again.
		public static void ClearPaidForTest()
		{
			s_PaidForTest.Clear();
		}
	}
}
