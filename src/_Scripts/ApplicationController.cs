using UnityEngine;

namespace Assets._Scripts
{
	public class ApplicationController : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		void Start()
		{
		}

		public bool IsTestMode()
		{
			return Debug.isDebugBuild;
		}

		public bool IsPurchaseAvailable()
		{
			bool result = false;
#if UNITY_TVOS
			result = false;
#elif UNITY_STANDALONE_WIN || UNITY_WSA_10_0
			result = true;
#elif UNITY_ANDROID
			result = true;
#elif UNITY_IOS
			result = true;
#endif
			return result;
		}

		public bool IsPremiumVersionAvailable()
		{
			bool result = false;

#if UNITY_TVOS
			result = true;
#elif UNITY_STANDALONE_WIN || UNITY_WSA_10_0
			result = false;
#elif UNITY_ANDROID
			result = false;
#elif UNITY_IOS
			result = false;
#endif
			return result;
		}

		public bool IsCoinsAvailable()
		{
			bool result = false;

#if UNITY_TVOS
			result = false;
#elif UNITY_STANDALONE_WIN || UNITY_WSA_10_0
			result = true;
#elif UNITY_ANDROID
			result = true;
#elif UNITY_IOS
			result = true;
#endif
			return result;
		}
		
		public bool IsPopupReviveAvailable()
		{
			bool result = false;

#if UNITY_TVOS
            result = false;
#elif UNITY_STANDALONE_WIN
            result = true;
#elif UNITY_ANDROID
            result = true;
#elif UNITY_IOS
            result = true;
#endif
			return result;
		}

		public bool IsGifAvailable()
		{
			bool result = false;

#if UNITY_TVOS
            result = false;
#elif UNITY_STANDALONE_WIN
            result = false;
#elif UNITY_ANDROID
            result = false;
#elif UNITY_IOS
            result = false;
#endif
			return result;
		}
	}
}
