/*
 * Describes the native settings block as an unmanaged struct that SettingsBlock allocates,
 * constructs and destroys through pointers, and that UserSettings copies field by field in this
 * declaration order. Its eight char* fields are exactly the ones SettingsBlock.Strings lists. A
 * string field added here must be added there too, or it is neither defaulted, freed nor counted.
 * GetBlobSize starts from sizeof of this struct, so adding, removing or retyping any field changes
 * the size reported for every block.
 */
namespace IpPbxBLOB
{
using System;


/// <summary>
/// The native settings block that Helper and UserSettings allocate (888 bytes, more than this
/// layout needs): one field for each scalar and string field of UserSettings, under the same name.
/// Strings are owned null-terminated wide strings, timestamps are DateTime ticks, and the
/// m_iNumberOf fields hold the array counts.
/// </summary>
public unsafe struct SClPrivateUserAttributes
{
	/// <summary>
	/// These counts carry array lengths only. LoadSettings rebuilds each UserSettings array from
	/// its count, and the arrays' contents never pass through the block.
	/// </summary>
	public int m_iNumberOfRedirectionKeys;
	public int m_iNumberOfSpecialRelationEntries;
	public int m_iNumberOfRingingSoundSettingEntries;
	public int m_iNumberOfLineKeys;
	public int m_iNumberOfNameKeys;
	/// <summary>
	/// The m_b fields are int flags copied both ways as int, so any nonzero value is kept as it is.
	/// </summary>
	public int m_bPhoneControl;
	public int m_bDefaultForwardImmediately;
	public char* m_sDefaultForwardImmediatelyDialNumber;
	public int m_bDefaultForwardImmediatelyToVoicemail;
	public int m_bTemporaryForwardImmediately;
	public char* m_sTemporaryForwardImmediatelyDialNumber;
	public int m_bTemporaryForwardImmediatelyToVoicemail;
	public int m_bForwardDelayed;
	public int m_iForwardDelayedTimeout;
	public char* m_sForwardDelayedDialnumber;
	public int m_bForwardDelayedToVoicemail;
	public int m_bForwardOnBusy;
	public char* m_sForwardOnBusyDialnumber;
	public int m_bForwardOnBusyToVoicemail;
	public int m_bRecordingEnabled;
	public int m_bRecordAllCalls;
	public int m_bStoreCallbackToSeparateFile;
	public char* m_szRecordedCallsFolder;
	public int m_bAppSharingAllowed;
	public int m_bAppSharingEnabled;
	public int m_bUseVanityNumbers;
	public int m_bEditSkinModeAllowed;
	public int m_bSkinChangeAllowed;
	public int m_bMaximizeOnSecondCall;
	public int m_bDontShowEnterEditDlg;
	public int m_bMinimizeToTrayIcon;
	public int m_bCallNotificationInTray;
	public int m_bCallNotificationInTrayN;
	public int m_bMinimizeWhenInactive;
	public int m_bAlwaysOnTop;
	public int m_bPopUpOnIncomingCall;
	public int m_bPopUpWhenActive;
	public int m_bAcceptCallsWithReturn;
	public int m_bEnableNumLock;
	public int m_bTransferViaHookOn;
	public char* m_szSkinName;
	public int m_iDefaultCheckVoicemail;
	public char* m_szRingingSoundInternal;
	public char* m_szRingingSoundExternal;
	public int m_iRingingInternalInterval;
	public int m_iRingingExternalInterval;
	public int m_iRingingInternalLevel;
	public int m_iRingingExternalLevel;
	public int m_bSignalGroupNotificationCall;
	public int m_bEnableKnockingSound;
	public int m_iCtiRingingMode;
	public int m_bUsePhoneHeadset;
	public int m_bEnableCallRoutingManager;
	public int m_bEnableGraphicalScriptEditor;
	public int m_bEnableMobileExtensionUse;
	public int m_bEnableLocalSettings;
	public int m_bEnableSoundWizard;
	public int m_bEnableUserProfile;
	public int m_bEnableForwardings;
	public int m_bEnableEditGlobalPhonebook;
	public int m_bUserDefinedEncryptionAllowed;
	public int m_bUserVideoAllowed;
	public int m_bUseIMClientAllowed;
	public int m_bUploadOwnUserPictureAllowed;
	public int m_bChangeOwnUserPictureAllowed;
	public int m_bChangeLineNumbersAllowed;
	/// <summary>
	/// Both IP values are plain uint copies; no code here changes their byte order.
	/// </summary>
	public uint m_CtiMasterLastIP;
	public uint m_CtiSlaveLastIP;
	public int m_iNumberOfUrlKeys;
	public int m_iNumberOfHotkeys;
	public int m_iNumberOfPhoneSettings;
	public int m_iNumberOfTabs;
	public int m_iNumberOfCallbackOnBusyItems;
	public int m_bAlwaysAutoredial;
	public int m_iAutoredialTimeout;
	/// <summary>
	/// A block zeroed by Construct holds 0 here, which LoadSettings reads as DateTime.MinValue and
	/// SaveSettings writes back as 0.
	/// </summary>
	public long m_LatestCallerTimeStamp;
	public long m_LatestCallbackRequestTimeStamp;
}


}
