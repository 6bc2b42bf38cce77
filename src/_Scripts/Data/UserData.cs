namespace Assets._Scripts.Data
{
	using Pack;
	using UnityEngine;

	public class UserData : MonoBehaviour
	{
        private UserDataController _userDataController;
        private GeneralController _controllers;

        public UserDataController GetUserData()
        {
            return _userDataController;
        }
        
		public bool IsTrailerShown {
			get { return _userDataController.IsTrailerShown; }
			set { _userDataController.IsTrailerShown = value; }
		}

		public int LastPlayedPackId {
			get {
				return _userDataController.LastPlayedPackId;
			}
		}
        
		public int PackMaxCount {
			get { return _userDataController.PackMaxCount; }
			set { _userDataController.PackMaxCount = value; }
		}

		public bool IsPremiumVersion {
			get { return _userDataController.IsPremiumVersion; }
			set { _userDataController.IsPremiumVersion = value; }
		}

		public bool NoAdsBought {
			get { return _userDataController.NoAdsBought; }
			set { _userDataController.NoAdsBought = value; }
		}

		public bool IsSoundOn {
			get { return _userDataController.IsSoundOn; }
			set { _userDataController.IsSoundOn = value; }
		}

		public bool IsMusicOn {
			get { return _userDataController.IsMusicOn; }
			set { _userDataController.IsMusicOn = value; }
		}

        public bool IsRatePopupShown {
            get { return _userDataController.IsRatePopupShown; }
            set { _userDataController.IsRatePopupShown = value; }
        }

		public bool IsRoofbotCrossPromoPopupShown {
			get { return _userDataController.IsRoofbotCrossPromoButtonPressed; }
			set { _userDataController.IsRoofbotCrossPromoButtonPressed = value; }
		}

		public int Coins {
			get { return _userDataController.Coins; }
		}

		public int DieCount {
			get { return _userDataController.DieCount; }
		}

		public bool IsFreeReviveShown {
			get { return _userDataController.IsFreeReviveShown; }
			set { _userDataController.IsFreeReviveShown = value; }
		}
        
		public int PopupTutorialHedgehogShownCount {
			get { return _userDataController.PopupTutorialHedgehogShownCount; }
			set { _userDataController.PopupTutorialHedgehogShownCount = value; }
		}

		void OnApplicationQuit()
		{
			Save();
		}

		void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus)
			{
				return;
			}
			Save();
		}
        
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
            _controllers = FindObjectOfType<GeneralController>();

#if UNITY_TVOS
            _userDataController = new TvOsUserDataController(_controllers);
#elif UNITY_STANDALONE_WIN
            _userDataController = new DesktopUserDataController(_controllers);
#elif UNITY_ANDROID
            _userDataController = new AndroidUserDataController(_controllers);
#elif UNITY_IOS
            _userDataController = new IosUserDataController(_controllers);
#endif
        }

		void Start()
		{
           _userDataController.Init();
		}

		public void DeleteData()
		{
			_userDataController.DeleteData();
		}

		public void InitPack(int packId, int levelCount, int lastUnlockLevelId)
		{
			_userDataController.InitPack(packId, levelCount, lastUnlockLevelId);
		}

		public int GetLastPlayedLevelId()
		{
			return _userDataController.GetLastPlayedLevelId();
		}

		public int GetLastPlayedLevelId(int packId)
		{
			return _userDataController.GetLastPlayedLevelId(packId);
		}

		public void SetLastPlayedLevel(int levelId)
		{
			_userDataController.SetLastPlayedLevel(levelId);
		}

		public int GetLevelAttemptCount()
		{
			return _userDataController.GetLevelAttemptCount();
		}

		public int GetLevelAttemptCount(int levelId)
		{
			return _userDataController.GetLevelAttemptCount(levelId);
		}

		public int GetLevelDieCount()
		{
			return _userDataController.GetLevelDieCount();
		}

		public int GetLevelDieCount(int levelId)
		{
			return _userDataController.GetLevelDieCount(levelId);
		}

		public float GetLevelPassedDistance()
		{
			return _userDataController.GetLevelPassedDistance();
		}

		public int GetLevelPassedDistancePercent()
		{
			return _userDataController.GetLevelPassedDistancePercent();
		}

		public int GetLevelPassedDistancePercent(int levelId)
		{
			return _userDataController.GetLevelPassedDistancePercent(levelId);
		}

		public void SetLevelPassedDistancePercent(int levelId, int currentPassedDistancePercent, float currentPassedDistance)
		{
			_userDataController.SetLevelPassedDistancePercent(levelId, currentPassedDistancePercent, currentPassedDistance);
		}

		public bool IsLevelPassed()
		{
			return _userDataController.IsLevelPassed();
		}

		public bool IsLevelPassed(int levelId)
		{
			return _userDataController.IsLevelPassed(levelId);
		}

		public bool IsLevelUnlocked(int levelId)
		{
			return _userDataController.IsLevelUnlocked(levelId);
		}

		public void SetLevelUnlocked(int levelId)
		{
			_userDataController.SetLevelUnlocked(levelId);
		}

		public int GetPackLastUnlockLevelId()
		{
			return _userDataController.GetPackLastUnlockLevelId();
		}

		public int GetPackLastUnlockLevelId(int packId)
		{
			return _userDataController.GetPackLastUnlockLevelId(packId);
		}

		public bool UnlockNextLevel()
		{
			return _userDataController.UnlockNextLevel();
		}

		public bool IsLastLevel()
		{
			return _userDataController.IsLastLevel();
		}

		public bool IsLastLevel(int levelId)
		{
			return _userDataController.IsLastLevel(levelId);
		}

		public bool IsLastPack()
		{
			return _userDataController.IsLastPack();
		}

		public bool IsLastPack(int packId)
		{
			return _userDataController.IsLastPack(packId);
		}

		public void GotoNextPack()
		{
			_userDataController.GotoNextPack();
		}

		public void IncrementPlayedLevelAttemptCount()
		{
			_userDataController.IncrementPlayedLevelAttemptCount();
		}

		public void IncrementLevelDieCount()
		{
			_userDataController.IncrementLevelDieCount();
		}

		public void IncreaseJumpCount(int count)
		{
			_userDataController.IncreaseJumpCount(count);
		}

		public void IncreaseAirSwitchCount(int count)
		{
			 _userDataController.IncreaseAirSwitchCount(count);
		}

		public void IncreaseSwitchCount(int count)
		{
			 _userDataController.IncreaseSwitchCount(count);
		}

		public bool AddCoins(int count)
		{
			return _userDataController.AddCoins(count);
		}

		public bool DenudeCoins(int count)
		{
			return _userDataController.DenudeCoins(count);
		}

		public bool CanDenudeCoins(int count)
		{
			return _userDataController.CanDenudeCoins(count);
		}

		public bool IsCanUnlockLevel(int levelId)
		{
			return _userDataController.IsCanUnlockLevel(levelId);
		}

		public void SaveInServer()
		{
			_userDataController.SaveInServer();
		}

		public void Save()
		{
			if (_userDataController == null)
			{
				return;
			}
			_userDataController.Save();
		}
    }
}
