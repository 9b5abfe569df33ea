using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Platform.Login
{
	using ProjectUtilities;

	public class AuthenProviderFactory : Singleton<AuthenProviderFactory>
	{
		private Dictionary<AuthenProvider, LoginClient.ISocialCreator> m_creatorMap = new Dictionary<AuthenProvider, LoginClient.ISocialCreator>();

		private static string m_authVersion;
		public static string AuthVersion
		{
			get
			{
				if (string.IsNullOrEmpty(m_authVersion))
				{ // if not set by DI, use these fallback names for editiors
#if UNITY_EDITOR
#if UNITY_IOS
					m_authVersion = "IOS";
#elif UNITY_ANDROID
					m_authVersion = "Android";
#endif
#endif
				}

				if (string.IsNullOrEmpty(m_authVersion))
				{
					throw new NullReferenceException("AuthVersion not set!");
				}
				return m_authVersion;
			}
			set
			{
				if (!string.IsNullOrEmpty(m_authVersion))
				{
					throw new NullReferenceException("AuthVersion already set!");
				}
				m_authVersion = value;
			}
		}

		public LoginClient.ISocialCreator GetCreator(AuthenProvider a_socialProvider)
		{
			LoginClient.ISocialCreator viewCreator = null;
			m_creatorMap.TryGetValue(a_socialProvider, out viewCreator);
			return viewCreator;
		}

		public bool IsValid(AuthenProvider a_socialProvider)
		{
			return m_creatorMap.ContainsKey(a_socialProvider);
		}

		private void OnCreateInstance()
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetCachedAssemblies();
			foreach(Assembly _assembly in assemblies)
			{
				if (!_assembly.FullName.StartsWith("Assembly-") )
					continue;
				Type[] types = _assembly.GetCachedTypes();
				foreach(Type type in types)
				{
					if (type.GetInterface("ISocialCreator") != null)
					{
						LoginClient.ISocialCreator creator = Activator.CreateInstance(type) as LoginClient.ISocialCreator;
						if (null != creator)
						{
							m_creatorMap[creator.GetSocialProvider()] = creator;
						}
					}
				}
			}
		}
	}
}
