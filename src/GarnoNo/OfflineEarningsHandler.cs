using System;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;


#if UNITY_EDITOR
using UnityEditor.Animations;
using UnityEditor;
#endif
using UnityEngine.UI;
using Object = System.Object;


namespace GarnoNo
{
    public class OfflineEarningsHandler : MonoBehaviour
    {
        #region Static Variables
        private static readonly string TimestampKey = "Timestamp";
        private static readonly string AccruedEarningsKey = "AccruedEarnings";
        #endregion

        public DateTime Timestamp
        {
            get
            {
                if (!isTimestampLoaded)
                {
                    string tsStr = PlayerPrefs.GetString( TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString() );
                    long ts = Convert.ToInt64( tsStr );
                    isTimestampLoaded = true;
                    timestamp = DateTime.FromFileTimeUtc( ts );
                }

                return timestamp;
            }
            set
            {
                PlayerPrefs.SetString( TimestampKey, value.ToFileTimeUtc().ToString() );
                timestamp = value;
            }
        }

        private bool isTimestampLoaded;
        private DateTime timestamp;

        #region Accrued Earnings Variable
        public UInt64 AccruedEarnings
        {
            get
            {
                if (!isAccruedEarningsLoaded)
                {
                    isAccruedEarningsLoaded = true;

                    var str = PlayerPrefs.GetString( AccruedEarningsKey, "0" );
                    accruedEarnings = Convert.ToUInt64( str );
                }

                return accruedEarnings;
            }
            set
            {
                accruedEarnings = (value >= 0) ? value : 0;
                PlayerPrefs.SetString( AccruedEarningsKey, accruedEarnings.ToString() );
            }
        }
        private bool isAccruedEarningsLoaded;

        private ulong accruedEarnings;
        #endregion

        public delegate ulong ExtraSecondsOverride( DateTime timestamp );
        [SerializeField] private PopupOfflineEarnings offlineEarningsPopUpTemplate;
        [SerializeField] private float AnimTime = 2;
        [SerializeField] private UnityEngine.UI.Image RubyPosition;
      
        private CanvasGroup _cg;
        private CanvasGroup cg { get { return _cg ?? (_cg = GetComponent<CanvasGroup>());}}

        private ulong rubiesToCollect;


        private ulong elapsedSeconds
        {
            get
            {
                DateTime ts = Timestamp;
                DateTime now = DateTime.UtcNow;
                TimeSpan dif = now.Subtract( ts );
                double seconds = dif.TotalSeconds;
                ulong ret = (seconds > 0) ? (ulong)seconds : 0;
                ret = (ret <= maximumSecondsAllowed) ? ret : maximumSecondsAllowed;

                if (ExtraSecondsOverrideMethod != null)
                {
                    ret += ExtraSecondsOverrideMethod( ts );
                }
                return ret;
            }
        }

        private ulong maximumSecondsAllowed;

        private ulong rubiesPerSecond;

        private ulong minimumSecondsToShowPanel;

        private UnityAction<ulong> OnCollectButtonPress;

        private UnityAction<PopupBase> OnCollectDoubleButtonPress;

        private UnityAction<ulong> OnCalculationFinish;

        private UnityAction<ulong> OnShortTermEarnings;

        private UnityAction ShortTermOverride;

        public delegate Boolean UnityAction();

        private UnityAction_ulong CalculationModify;
        public delegate ulong UnityAction_ulong( ulong value );

        private ExtraSecondsOverride ExtraSecondsOverrideMethod;

        public OfflineEarningsHandler AddOnCollectButtonPress( UnityAction<ulong> callback )
        {
            OnCollectButtonPress += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnCollectDoubleButtonPress( UnityAction<PopupBase> callback )
        {
            OnCollectDoubleButtonPress += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnShortTermEarnings( UnityAction<ulong> callback )
        {
            OnShortTermEarnings += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnCalculationFinish( UnityAction<ulong> callback )
        {
            OnCalculationFinish += callback;
            return this;
        }

        public OfflineEarningsHandler AddShortTermOverride( UnityAction callback )
        {
            ShortTermOverride += callback;
            return this;
        }

        public OfflineEarningsHandler AddCalculationModify( UnityAction_ulong callback )
        {
            CalculationModify += callback;
            return this;
        }

        public OfflineEarningsHandler AddExtraSecondsOverride( ExtraSecondsOverride callback )
        {
            ExtraSecondsOverrideMethod += callback;
            return this;
        }

        public OfflineEarningsHandler SetMaximumSecondsAllowed( ulong seconds )
        {
            maximumSecondsAllowed = seconds;
            return this;
        }

        public OfflineEarningsHandler SetRubiesPerSecond( ulong rps )
        {
            rubiesPerSecond = rps;
            return this;
        }

        public OfflineEarningsHandler SetMinimumSecondsToShowPanel( ulong seconds )
        {
            minimumSecondsToShowPanel = seconds;
            return this;
        }

        public Transform GetRubyTransform()
        {
            return RubyPosition.transform;
        }

        public void ShowOfflineEarnings()
        {
            ulong seconds = elapsedSeconds;
            ulong earnings = CalculateEarnings( seconds );
            
            if (OnCalculationFinish != null)
            {
               OnCalculationFinish( earnings );
            }
            else
            {
                Debug.Log( "OnCalculationFinish not assigned!" );
            }

            if (earnings <= 0)
            {
                return;
            }

            rubiesToCollect = earnings;



            
            if (seconds < minimumSecondsToShowPanel || (ShortTermOverride != null && ShortTermOverride()))
            {
                ShortTermEarnings();
                return;
            }

            var popup = Instantiate( offlineEarningsPopUpTemplate );
            popup.OnButtonTap += CollectPressed;
            popup.OnDoubleButtonTap += CollectDoublePressed;
            popup.OnKillPopup += ShortTermEarnings;
            popup.AnimTime = AnimTime;
            PopupManager.Instance.Show( popup );
            popup.Init( rubiesToCollect );
        }

        void ShortTermEarnings()
        {
            if (OnShortTermEarnings != null)
            {
                OnShortTermEarnings( rubiesToCollect );
            }
            else
            {
                Debug.LogWarning( "OnShortTermEarnings not assigned!" );
            }
        }

        ulong CalculateEarnings( ulong seconds )
        {
            if (CalculationModify != null)
            {
                seconds = CalculationModify( seconds );
            }

            return rubiesPerSecond * seconds;
        }

        public void CollectPressed()
        {
            if (OnCollectButtonPress != null)
            {
                OnCollectButtonPress( rubiesToCollect );
            }
            else
            {
                Debug.LogWarning( "OnCollectButtonPress not assigned!" );
            }
        }

        public void CollectDoublePressed( PopupBase sender )
        {
            if (OnCollectDoubleButtonPress != null)
            {
                OnCollectDoubleButtonPress( sender );
            }
            else
            {
                Debug.LogWarning( "OnCollectDoubleButtonPress not assigned!" );
            }
        }

        private void OnApplicationQuit()
        {
            SetTimestamp();
        }

        public void SetTimestamp()
        {
            Timestamp = DateTime.UtcNow;
        }
    }
}
