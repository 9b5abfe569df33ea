// Stand-in for the cross-promotion service: it serves the promotions set on it (none unless a
// caller adds one, as there is no service to fetch them from), and a promotion's art is a blank
// placeholder object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Platform.CrossPromo
{
	public class PromoManager
	{
		private static readonly PromoManager s_instance = new PromoManager();

		/// <summary>The promotions running, the first of them the active one.</summary>
		public readonly List<string> ActivePromos = new List<string>();

		public static PromoManager Instance
		{
			get { return s_instance; }
		}

		public string GetActivePromo()
		{
			return ActivePromos.Count > 0 ? ActivePromos[0] : null;
		}

		/// <summary>Puts a_promo's main art under a_parent; the placeholder shows at once, whatever a_delay.</summary>
		public GameObject GetMainArt(string a_promo, Transform a_parent, Action<GameObject> a_onLoaded, float a_delay)
		{
			GameObject art = new GameObject(a_promo);
			art.transform.SetParent(a_parent, false);
			if (a_onLoaded != null)
			{
				a_onLoaded(art);
			}
			return art;
		}
	}
}
