/*
 * Copies a user's settings both ways between the managed fields of UserSettings and the native
 * block that m_Blob points to. LoadSettings turns the block's wide strings into managed strings,
 * its tick counts into DateTime values and its counts into rebuilt arrays. SaveSettings goes the
 * other way and swaps each owned string for a new copy. Both read m_Blob once into a local and
 * follow the struct's declaration order. Both end with GC.KeepAlive, so the instance stays
 * reachable while the raw pointer is in use. A field added to the struct needs a matching line in
 * each method.
 */
namespace IpPbxBLOB
{
using System;


public partial class UserSettings
{

	/// <summary>
	/// Copies every value of the block into the fields; each array is rebuilt with the block's
	/// count through its own Set method. A null m_Blob leaves the fields as they are.
	/// </summary>
	private unsafe void LoadSettings()
	{
		// The pointer is read once and each later access goes through this local. The garbage
		// collector does not treat the local as a reference to this instance.
		SClPrivateUserAttributes* pBlob;
		pBlob = this.m_Blob;
		if (pBlob == null)
		{
			return;
		}
		// The five arrays whose counts open the struct are rebuilt here, and the other five
		// further down, in struct order. A new array field needs its count line here and in
		// SaveSettings. For example, a block with m_iNumberOfLineKeys 3 passes 3 to
		// SetLineKeyNumber.
		SetRedirectionHistoryNumber(pBlob->m_iNumberOfRedirectionKeys);
		SetSpecialRelationNumber(pBlob->m_iNumberOfSpecialRelationEntries);
		SetRingingSoundSettingsNumber(pBlob->m_iNumberOfRingingSoundSettingEntries);
		SetLineKeyNumber(pBlob->m_iNumberOfLineKeys);
		SetNameKeyNumber(pBlob->m_iNumberOfNameKeys);
		// Flags and numbers are copied unchanged with no range check, so a flag may hold any int
		// the block had.
		this.m_bPhoneControl = pBlob->m_bPhoneControl;
		this.m_bDefaultForwardImmediately = pBlob->m_bDefaultForwardImmediately;
		// The field receives a managed string rather than the pointer, so later edits to it reach
		// the block only when SaveSettings runs.
		this.m_sDefaultForwardImmediatelyDialNumber = Convertwchar_tToString(pBlob->m_sDefaultForwardImmediatelyDialNumber);
		this.m_bDefaultForwardImmediatelyToVoicemail = pBlob->m_bDefaultForwardImmediatelyToVoicemail;
		this.m_bTemporaryForwardImmediately = pBlob->m_bTemporaryForwardImmediately;
		this.m_sTemporaryForwardImmediatelyDialNumber = Convertwchar_tToString(pBlob->m_sTemporaryForwardImmediatelyDialNumber);
		this.m_bTemporaryForwardImmediatelyToVoicemail = pBlob->m_bTemporaryForwardImmediatelyToVoicemail;
		this.m_bForwardDelayed = pBlob->m_bForwardDelayed;
		this.m_iForwardDelayedTimeout = pBlob->m_iForwardDelayedTimeout;
		this.m_sForwardDelayedDialnumber = Convertwchar_tToString(pBlob->m_sForwardDelayedDialnumber);
		this.m_bForwardDelayedToVoicemail = pBlob->m_bForwardDelayedToVoicemail;
		this.m_bForwardOnBusy = pBlob->m_bForwardOnBusy;
		this.m_sForwardOnBusyDialnumber = Convertwchar_tToString(pBlob->m_sForwardOnBusyDialnumber);
		this.m_bForwardOnBusyToVoicemail = pBlob->m_bForwardOnBusyToVoicemail;
		this.m_bRecordingEnabled = pBlob->m_bRecordingEnabled;
		this.m_bRecordAllCalls = pBlob->m_bRecordAllCalls;
		this.m_bStoreCallbackToSeparateFile = pBlob->m_bStoreCallbackToSeparateFile;
		this.m_szRecordedCallsFolder = Convertwchar_tToString(pBlob->m_szRecordedCallsFolder);
		this.m_bAppSharingAllowed = pBlob->m_bAppSharingAllowed;
		this.m_bAppSharingEnabled = pBlob->m_bAppSharingEnabled;
		this.m_bUseVanityNumbers = pBlob->m_bUseVanityNumbers;
		this.m_bEditSkinModeAllowed = pBlob->m_bEditSkinModeAllowed;
		this.m_bSkinChangeAllowed = pBlob->m_bSkinChangeAllowed;
		this.m_bMaximizeOnSecondCall = pBlob->m_bMaximizeOnSecondCall;
		this.m_bDontShowEnterEditDlg = pBlob->m_bDontShowEnterEditDlg;
		this.m_bMinimizeToTrayIcon = pBlob->m_bMinimizeToTrayIcon;
		this.m_bCallNotificationInTray = pBlob->m_bCallNotificationInTray;
		this.m_bCallNotificationInTrayN = pBlob->m_bCallNotificationInTrayN;
		this.m_bMinimizeWhenInactive = pBlob->m_bMinimizeWhenInactive;
		this.m_bAlwaysOnTop = pBlob->m_bAlwaysOnTop;
		this.m_bPopUpOnIncomingCall = pBlob->m_bPopUpOnIncomingCall;
		this.m_bPopUpWhenActive = pBlob->m_bPopUpWhenActive;
		this.m_bAcceptCallsWithReturn = pBlob->m_bAcceptCallsWithReturn;
		this.m_bEnableNumLock = pBlob->m_bEnableNumLock;
		this.m_bTransferViaHookOn = pBlob->m_bTransferViaHookOn;
		this.m_szSkinName = Convertwchar_tToString(pBlob->m_szSkinName);
		this.m_iDefaultCheckVoicemail = pBlob->m_iDefaultCheckVoicemail;
		this.m_szRingingSoundInternal = Convertwchar_tToString(pBlob->m_szRingingSoundInternal);
		this.m_szRingingSoundExternal = Convertwchar_tToString(pBlob->m_szRingingSoundExternal);
		this.m_iRingingInternalInterval = pBlob->m_iRingingInternalInterval;
		this.m_iRingingExternalInterval = pBlob->m_iRingingExternalInterval;
		this.m_iRingingInternalLevel = pBlob->m_iRingingInternalLevel;
		this.m_iRingingExternalLevel = pBlob->m_iRingingExternalLevel;
		this.m_bSignalGroupNotificationCall = pBlob->m_bSignalGroupNotificationCall;
		this.m_bEnableKnockingSound = pBlob->m_bEnableKnockingSound;
		this.m_iCtiRingingMode = pBlob->m_iCtiRingingMode;
		this.m_bUsePhoneHeadset = pBlob->m_bUsePhoneHeadset;
		this.m_bEnableCallRoutingManager = pBlob->m_bEnableCallRoutingManager;
		this.m_bEnableGraphicalScriptEditor = pBlob->m_bEnableGraphicalScriptEditor;
		this.m_bEnableMobileExtensionUse = pBlob->m_bEnableMobileExtensionUse;
		this.m_bEnableLocalSettings = pBlob->m_bEnableLocalSettings;
		this.m_bEnableSoundWizard = pBlob->m_bEnableSoundWizard;
		this.m_bEnableUserProfile = pBlob->m_bEnableUserProfile;
		this.m_bEnableForwardings = pBlob->m_bEnableForwardings;
		this.m_bEnableEditGlobalPhonebook = pBlob->m_bEnableEditGlobalPhonebook;
		this.m_bUserDefinedEncryptionAllowed = pBlob->m_bUserDefinedEncryptionAllowed;
		this.m_bUserVideoAllowed = pBlob->m_bUserVideoAllowed;
		this.m_bUseIMClientAllowed = pBlob->m_bUseIMClientAllowed;
		this.m_bUploadOwnUserPictureAllowed = pBlob->m_bUploadOwnUserPictureAllowed;
		this.m_bChangeOwnUserPictureAllowed = pBlob->m_bChangeOwnUserPictureAllowed;
		this.m_bChangeLineNumbersAllowed = pBlob->m_bChangeLineNumbersAllowed;
		this.m_CtiMasterLastIP = pBlob->m_CtiMasterLastIP;
		this.m_CtiSlaveLastIP = pBlob->m_CtiSlaveLastIP;
		// The remaining five arrays are rebuilt after the scalar fields, matching where their
		// counts sit in the struct.
		SetUrlKeyNumber(pBlob->m_iNumberOfUrlKeys);
		SetHotkeyNumber(pBlob->m_iNumberOfHotkeys);
		SetPhoneSettingsNumber(pBlob->m_iNumberOfPhoneSettings);
		SetTabCount(pBlob->m_iNumberOfTabs);
		SetCallbackItemCount(pBlob->m_iNumberOfCallbackOnBusyItems);
		this.m_bAlwaysAutoredial = pBlob->m_bAlwaysAutoredial;
		this.m_iAutoredialTimeout = pBlob->m_iAutoredialTimeout;
		// new DateTime(long) throws ArgumentOutOfRangeException for ticks below 0 or above
		// DateTime.MaxValue.Ticks. That would end the load with the fields above already assigned
		// and the next timestamp unread.
		this.m_LatestCallerTimeStamp = new DateTime(pBlob->m_LatestCallerTimeStamp);
		this.m_LatestCallbackRequestTimeStamp = new DateTime(pBlob->m_LatestCallbackRequestTimeStamp);
		// Keeps this instance reachable until the copy ends, so it cannot be collected or
		// finalized while pBlob is still being read.
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Copies every field into the block: each string the block owns is freed and replaced by a
	/// copy, and the counts come from the m_iNumberOf fields. A null m_Blob is left alone.
	/// </summary>
	private unsafe void SaveSettings()
	{
		SClPrivateUserAttributes* pBlob;
		pBlob = this.m_Blob;
		if (pBlob == null)
		{
			return;
		}
		// Five counts are written here and the other five near the end, mirroring LoadSettings.
		// The arrays themselves are never written to the block.
		pBlob->m_iNumberOfRedirectionKeys = this.m_iNumberOfRedirectionKeys;
		pBlob->m_iNumberOfSpecialRelationEntries = this.m_iNumberOfSpecialRelationEntries;
		pBlob->m_iNumberOfRingingSoundSettingEntries = this.m_iNumberOfRingingSoundSettingEntries;
		pBlob->m_iNumberOfLineKeys = this.m_iNumberOfLineKeys;
		pBlob->m_iNumberOfNameKeys = this.m_iNumberOfNameKeys;
		pBlob->m_bPhoneControl = this.m_bPhoneControl;
		pBlob->m_bDefaultForwardImmediately = this.m_bDefaultForwardImmediately;
		// ReplaceString frees the old pointer before returning the copy, so its result must be
		// stored back into the same field at once, and the freed pointer must not be read again.
		// For example, "0301234" becomes 7 UTF-16 chars plus a terminator, which GetBlobSize
		// counts as 16 bytes instead of 2 for the empty default.
		pBlob->m_sDefaultForwardImmediatelyDialNumber = SettingsBlock.ReplaceString(pBlob->m_sDefaultForwardImmediatelyDialNumber, this.m_sDefaultForwardImmediatelyDialNumber);
		pBlob->m_bDefaultForwardImmediatelyToVoicemail = this.m_bDefaultForwardImmediatelyToVoicemail;
		pBlob->m_bTemporaryForwardImmediately = this.m_bTemporaryForwardImmediately;
		// A null managed string is stored as a null pointer, because Marshal.StringToHGlobalUni
		// returns IntPtr.Zero for null. The block's strings therefore stay non-null only while
		// these fields are non-null.
		pBlob->m_sTemporaryForwardImmediatelyDialNumber = SettingsBlock.ReplaceString(pBlob->m_sTemporaryForwardImmediatelyDialNumber, this.m_sTemporaryForwardImmediatelyDialNumber);
		pBlob->m_bTemporaryForwardImmediatelyToVoicemail = this.m_bTemporaryForwardImmediatelyToVoicemail;
		pBlob->m_bForwardDelayed = this.m_bForwardDelayed;
		pBlob->m_iForwardDelayedTimeout = this.m_iForwardDelayedTimeout;
		pBlob->m_sForwardDelayedDialnumber = SettingsBlock.ReplaceString(pBlob->m_sForwardDelayedDialnumber, this.m_sForwardDelayedDialnumber);
		pBlob->m_bForwardDelayedToVoicemail = this.m_bForwardDelayedToVoicemail;
		pBlob->m_bForwardOnBusy = this.m_bForwardOnBusy;
		pBlob->m_sForwardOnBusyDialnumber = SettingsBlock.ReplaceString(pBlob->m_sForwardOnBusyDialnumber, this.m_sForwardOnBusyDialnumber);
		pBlob->m_bForwardOnBusyToVoicemail = this.m_bForwardOnBusyToVoicemail;
		pBlob->m_bRecordingEnabled = this.m_bRecordingEnabled;
		pBlob->m_bRecordAllCalls = this.m_bRecordAllCalls;
		pBlob->m_bStoreCallbackToSeparateFile = this.m_bStoreCallbackToSeparateFile;
		pBlob->m_szRecordedCallsFolder = SettingsBlock.ReplaceString(pBlob->m_szRecordedCallsFolder, this.m_szRecordedCallsFolder);
		pBlob->m_bAppSharingAllowed = this.m_bAppSharingAllowed;
		pBlob->m_bAppSharingEnabled = this.m_bAppSharingEnabled;
		pBlob->m_bUseVanityNumbers = this.m_bUseVanityNumbers;
		pBlob->m_bEditSkinModeAllowed = this.m_bEditSkinModeAllowed;
		pBlob->m_bSkinChangeAllowed = this.m_bSkinChangeAllowed;
		pBlob->m_bMaximizeOnSecondCall = this.m_bMaximizeOnSecondCall;
		pBlob->m_bDontShowEnterEditDlg = this.m_bDontShowEnterEditDlg;
		pBlob->m_bMinimizeToTrayIcon = this.m_bMinimizeToTrayIcon;
		pBlob->m_bCallNotificationInTray = this.m_bCallNotificationInTray;
		pBlob->m_bCallNotificationInTrayN = this.m_bCallNotificationInTrayN;
		pBlob->m_bMinimizeWhenInactive = this.m_bMinimizeWhenInactive;
		pBlob->m_bAlwaysOnTop = this.m_bAlwaysOnTop;
		pBlob->m_bPopUpOnIncomingCall = this.m_bPopUpOnIncomingCall;
		pBlob->m_bPopUpWhenActive = this.m_bPopUpWhenActive;
		pBlob->m_bAcceptCallsWithReturn = this.m_bAcceptCallsWithReturn;
		pBlob->m_bEnableNumLock = this.m_bEnableNumLock;
		pBlob->m_bTransferViaHookOn = this.m_bTransferViaHookOn;
		pBlob->m_szSkinName = SettingsBlock.ReplaceString(pBlob->m_szSkinName, this.m_szSkinName);
		pBlob->m_iDefaultCheckVoicemail = this.m_iDefaultCheckVoicemail;
		pBlob->m_szRingingSoundInternal = SettingsBlock.ReplaceString(pBlob->m_szRingingSoundInternal, this.m_szRingingSoundInternal);
		pBlob->m_szRingingSoundExternal = SettingsBlock.ReplaceString(pBlob->m_szRingingSoundExternal, this.m_szRingingSoundExternal);
		pBlob->m_iRingingInternalInterval = this.m_iRingingInternalInterval;
		pBlob->m_iRingingExternalInterval = this.m_iRingingExternalInterval;
		pBlob->m_iRingingInternalLevel = this.m_iRingingInternalLevel;
		pBlob->m_iRingingExternalLevel = this.m_iRingingExternalLevel;
		pBlob->m_bSignalGroupNotificationCall = this.m_bSignalGroupNotificationCall;
		pBlob->m_bEnableKnockingSound = this.m_bEnableKnockingSound;
		pBlob->m_iCtiRingingMode = this.m_iCtiRingingMode;
		pBlob->m_bUsePhoneHeadset = this.m_bUsePhoneHeadset;
		pBlob->m_bEnableCallRoutingManager = this.m_bEnableCallRoutingManager;
		pBlob->m_bEnableGraphicalScriptEditor = this.m_bEnableGraphicalScriptEditor;
		pBlob->m_bEnableMobileExtensionUse = this.m_bEnableMobileExtensionUse;
		pBlob->m_bEnableLocalSettings = this.m_bEnableLocalSettings;
		pBlob->m_bEnableSoundWizard = this.m_bEnableSoundWizard;
		pBlob->m_bEnableUserProfile = this.m_bEnableUserProfile;
		pBlob->m_bEnableForwardings = this.m_bEnableForwardings;
		pBlob->m_bEnableEditGlobalPhonebook = this.m_bEnableEditGlobalPhonebook;
		pBlob->m_bUserDefinedEncryptionAllowed = this.m_bUserDefinedEncryptionAllowed;
		pBlob->m_bUserVideoAllowed = this.m_bUserVideoAllowed;
		pBlob->m_bUseIMClientAllowed = this.m_bUseIMClientAllowed;
		pBlob->m_bUploadOwnUserPictureAllowed = this.m_bUploadOwnUserPictureAllowed;
		pBlob->m_bChangeOwnUserPictureAllowed = this.m_bChangeOwnUserPictureAllowed;
		pBlob->m_bChangeLineNumbersAllowed = this.m_bChangeLineNumbersAllowed;
		// IP values, flags and numbers go back as the same ints and uints that LoadSettings read,
		// so a load followed by a save leaves them unchanged.
		pBlob->m_CtiMasterLastIP = this.m_CtiMasterLastIP;
		pBlob->m_CtiSlaveLastIP = this.m_CtiSlaveLastIP;
		pBlob->m_iNumberOfUrlKeys = this.m_iNumberOfUrlKeys;
		pBlob->m_iNumberOfHotkeys = this.m_iNumberOfHotkeys;
		pBlob->m_iNumberOfPhoneSettings = this.m_iNumberOfPhoneSettings;
		pBlob->m_iNumberOfTabs = this.m_iNumberOfTabs;
		pBlob->m_iNumberOfCallbackOnBusyItems = this.m_iNumberOfCallbackOnBusyItems;
		pBlob->m_bAlwaysAutoredial = this.m_bAlwaysAutoredial;
		pBlob->m_iAutoredialTimeout = this.m_iAutoredialTimeout;
		// Ticks give back the exact long that LoadSettings read, so timestamps round-trip without
		// loss.
		pBlob->m_LatestCallerTimeStamp = this.m_LatestCallerTimeStamp.Ticks;
		pBlob->m_LatestCallbackRequestTimeStamp = this.m_LatestCallbackRequestTimeStamp.Ticks;
		// As at the end of LoadSettings, this keeps the instance alive until the last write
		// through pBlob is done.
		GC.KeepAlive(this);
	}


}


}
