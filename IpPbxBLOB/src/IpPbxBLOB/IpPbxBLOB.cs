/*
 * Wraps an unmanaged SClPrivateUserAttributes block for managed callers. Helper and UserSettings
 * each get their block the same way, with SettingsBlock.Allocate(888) and then Construct, and give
 * it back through Dispose(), which calls Destroy, then Free, then nulls the pointer. UserSettings
 * also carries the user's settings as public fields: integers, strings, and arrays of entry
 * objects each paired with a count. Its constructor builds the block before calling LoadSettings,
 * and GetSizeOfBLOB calls SaveSettings before asking the block's size. Private Set...Number
 * methods rebuild a list at a given length, and op_Assign copies fields from another instance.
 */
namespace IpPbxBLOB
{
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;


/// <summary>
/// Holds nothing but one unmanaged block, kept from the parameterless constructor until Dispose().
/// </summary>
public class Helper: IDisposable
{

	/// <summary>
	/// Null if Allocate returned null, after release, and in objects made by Helper(Helper).
	/// </summary>
	private unsafe SClPrivateUserAttributes* m_PhoneSettingsBlob;

	/// <summary>
	/// objother is not read, so the new Helper has no block and disposing it frees nothing.
	/// </summary>
	public Helper(Helper objother)
	{
	}

	public unsafe Helper()
	{
		SClPrivateUserAttributes* pBlob;
		// UserSettings passes the same 888 for the same pointer type, so the two allocations stay
		// in step only if both are changed together.
		pBlob = (SClPrivateUserAttributes*) SettingsBlock.Allocate(888);
		{
			bool constructed = default(bool);
			// The constructed flag makes the finally block free pBlob only when
			// SettingsBlock.Construct throws; on success the pointer belongs to m_PhoneSettingsBlob.
			try
			{
				if (pBlob != null)
				{
					m_PhoneSettingsBlob = SettingsBlock.Construct(pBlob);
					constructed = true;
				}
				else
				{
					// A null from Allocate is not treated as an error: the field stays null and
					// constructed is set, so the finally block frees nothing.
					m_PhoneSettingsBlob = null;
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					SettingsBlock.Free(pBlob);
				}
			}
		}
		// Keeps this reachable until the pointer work above is finished.
		GC.KeepAlive(this);
	}

	private unsafe void ReleasePhoneSettingsBlob()
	{
		SClPrivateUserAttributes* pBlob;
		// SettingsBlock.Destroy runs on the block before SettingsBlock.Free frees its memory; the
		// pointer is then nulled, so a second release does nothing.
		pBlob = this.m_PhoneSettingsBlob;
		if (pBlob != null)
		{
			SettingsBlock.Destroy(pBlob);
			SettingsBlock.Free(pBlob);
		}
		this.m_PhoneSettingsBlob = null;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Touches neither block and copies nothing; the result is always true.
	/// </summary>
	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public bool op_Assign(Helper objother)
	{
		return true;
	}

	/// <summary>
	/// Only disposing == true releases the block; a false call frees nothing.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.ReleasePhoneSettingsBlob();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		// The block is already released at this point, so the runtime is told no finalization is
		// needed for this object.
		GC.SuppressFinalize(this);
	}


}


public partial class UserSettings: IDisposable
{

	/// <summary>
	/// Count for m_RedirectionHistoryArray, set by SetRedirectionHistoryNumber and copied by
	/// op_Assign; the next two fields do the same for m_SpecialRelation and m_RingingSoundArray.
	/// </summary>
	private int m_iNumberOfRedirectionKeys;

	private int m_iNumberOfSpecialRelationEntries;

	private int m_iNumberOfRingingSoundSettingEntries;

	/// <summary>
	/// Unmanaged block owned by this object, built in the default constructor and released by
	/// ReleaseBlob, which nulls it; a copy-constructed object leaves it null.
	/// </summary>
	protected unsafe SClPrivateUserAttributes* m_Blob;

	/// <summary>
	/// After SetLineKeyNumber this equals m_LineKeySettings.Length, but both fields are public and
	/// can drift apart if either is assigned directly; the other public count and array pairs work
	/// the same way.
	/// </summary>
	public int m_iNumberOfLineKeys;

	public CLineKeySetting[] m_LineKeySettings;

	public int m_iNumberOfNameKeys;

	public CNameKeySetting[] m_NameKeySettings;

	/// <summary>
	/// Fields whose names start with m_b are int rather than bool, and op_Assign copies them as
	/// plain integers.
	/// </summary>
	public int m_bPhoneControl;

	public int m_bDefaultForwardImmediately;

	public string m_sDefaultForwardImmediatelyDialNumber;

	public int m_bDefaultForwardImmediatelyToVoicemail;

	public int m_bTemporaryForwardImmediately;

	public string m_sTemporaryForwardImmediatelyDialNumber;

	public int m_bTemporaryForwardImmediatelyToVoicemail;

	public int m_bForwardDelayed;

	public int m_iForwardDelayedTimeout;

	public string m_sForwardDelayedDialnumber;

	public int m_bForwardDelayedToVoicemail;

	public int m_bForwardOnBusy;

	public string m_sForwardOnBusyDialnumber;

	public int m_bForwardOnBusyToVoicemail;

	public CHistoryEntry[] m_RedirectionHistoryArray;

	public int m_bRecordingEnabled;

	public int m_bRecordAllCalls;

	public int m_bStoreCallbackToSeparateFile;

	public string m_szRecordedCallsFolder;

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

	public string m_szSkinName;

	public int m_iDefaultCheckVoicemail;

	public string m_szRingingSoundInternal;

	public string m_szRingingSoundExternal;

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

	public uint m_CtiMasterLastIP;

	public uint m_CtiSlaveLastIP;

	public int m_iNumberOfUrlKeys;

	public CUrlSetting[] m_UrlKeySettings;

	public int m_iNumberOfHotkeys;

	public HotKeyStruct[] m_HotkeySettings;

	public int m_iNumberOfPhoneSettings;

	public CPhoneSettings[] m_PhoneSettings;

	public CSpecialRelation[] m_SpecialRelation;

	public CRingingSoundSetting[] m_RingingSoundArray;

	public int m_iNumberOfTabs;

	public CTab[] m_Tabs;

	public int m_iNumberOfCallbackOnBusyItems;

	public CCallbackOnBusyItem[] m_CallbackOnBusyItems;

	public int m_bAlwaysAutoredial;

	public int m_iAutoredialTimeout;

	/// <summary>
	/// op_Assign copies neither timestamp; an object made by the copy constructor keeps
	/// default(DateTime) in both.
	/// </summary>
	public DateTime m_LatestCallerTimeStamp;

	public DateTime m_LatestCallbackRequestTimeStamp;

	/// <summary>
	/// The copy gets no block of its own: m_Blob stays null and LoadSettings is not called.
	/// Everything op_Assign copies is taken from objother, which must not be null.
	/// </summary>
	public UserSettings(UserSettings objother)
	{
		if (this != objother)
		{
			op_Assign(objother);
		}
	}

	/// <summary>
	/// Every list field except m_CallbackOnBusyItems starts as an empty array and every string
	/// field as "", so those fields are not null when LoadSettings is called.
	/// </summary>
	public unsafe UserSettings()
	{
		SClPrivateUserAttributes* pBlob;
		m_HotkeySettings = new HotKeyStruct[0];
		m_LineKeySettings = new CLineKeySetting[0];
		m_NameKeySettings = new CNameKeySetting[0];
		m_PhoneSettings = new CPhoneSettings[0];
		m_UrlKeySettings = new CUrlSetting[0];
		m_RedirectionHistoryArray = new CHistoryEntry[0];
		m_SpecialRelation = new CSpecialRelation[0];
		m_RingingSoundArray = new CRingingSoundSetting[0];
		m_Tabs = new CTab[0];
		m_sDefaultForwardImmediatelyDialNumber = "";
		m_sTemporaryForwardImmediatelyDialNumber = "";
		m_sForwardDelayedDialnumber = "";
		m_sForwardOnBusyDialnumber = "";
		m_szRecordedCallsFolder = "";
		m_szSkinName = "";
		m_szRingingSoundInternal = "";
		m_szRingingSoundExternal = "";
		// Uses the same Allocate(888) and Construct steps as the Helper constructor, with the same
		// null handling.
		pBlob = (SClPrivateUserAttributes*) SettingsBlock.Allocate(888);
		{
			bool constructed = default(bool);
			try
			{
				if (pBlob != null)
				{
					m_Blob = SettingsBlock.Construct(pBlob);
					constructed = true;
				}
				else
				{
					m_Blob = null;
					constructed = true;
				}
			}
			finally
			{
				// pBlob is freed only if SettingsBlock.Construct threw; once constructed is true, the
				// block belongs to m_Blob.
				if (!constructed)
				{
					SettingsBlock.Free(pBlob);
				}
			}
		}
		// Runs only after m_Blob has been assigned; m_Blob is null at this point if Allocate
		// returned null.
		LoadSettings();
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Overwrites this object's settings with objother's and always returns true. Each list ends up
	/// as the very same array object as in objother, not a copy, so changing an element through one
	/// object shows in the other. m_Blob, m_CallbackOnBusyItems with its count, and both timestamps
	/// are left as they were. objother and each of its nine copied arrays must be non-null, since
	/// Length is read on each.
	/// </summary>
	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public bool op_Assign(UserSettings objother)
	{
		this.m_HotkeySettings = new HotKeyStruct[objother.m_HotkeySettings.Length];
		this.m_HotkeySettings = objother.m_HotkeySettings;
		this.m_LineKeySettings = new CLineKeySetting[objother.m_LineKeySettings.Length];
		this.m_LineKeySettings = objother.m_LineKeySettings;
		this.m_NameKeySettings = new CNameKeySetting[objother.m_NameKeySettings.Length];
		this.m_NameKeySettings = objother.m_NameKeySettings;
		this.m_PhoneSettings = new CPhoneSettings[objother.m_PhoneSettings.Length];
		this.m_PhoneSettings = objother.m_PhoneSettings;
		this.m_UrlKeySettings = new CUrlSetting[objother.m_UrlKeySettings.Length];
		this.m_UrlKeySettings = objother.m_UrlKeySettings;
		this.m_RedirectionHistoryArray = new CHistoryEntry[objother.m_RedirectionHistoryArray.Length];
		this.m_RedirectionHistoryArray = objother.m_RedirectionHistoryArray;
		this.m_SpecialRelation = new CSpecialRelation[objother.m_SpecialRelation.Length];
		this.m_SpecialRelation = objother.m_SpecialRelation;
		this.m_RingingSoundArray = new CRingingSoundSetting[objother.m_RingingSoundArray.Length];
		this.m_RingingSoundArray = objother.m_RingingSoundArray;
		this.m_Tabs = new CTab[objother.m_Tabs.Length];
		this.m_Tabs = objother.m_Tabs;
		// Counts are copied separately from the arrays, so they agree with the new arrays only if
		// they agreed in objother.
		this.m_iNumberOfTabs = objother.m_iNumberOfTabs;
		this.m_iNumberOfLineKeys = objother.m_iNumberOfLineKeys;
		this.m_iNumberOfNameKeys = objother.m_iNumberOfNameKeys;
		this.m_iNumberOfUrlKeys = objother.m_iNumberOfUrlKeys;
		this.m_iNumberOfHotkeys = objother.m_iNumberOfHotkeys;
		this.m_iNumberOfPhoneSettings = objother.m_iNumberOfPhoneSettings;
		this.m_bPhoneControl = objother.m_bPhoneControl;
		this.m_bDefaultForwardImmediately = objother.m_bDefaultForwardImmediately;
		this.m_bDefaultForwardImmediatelyToVoicemail = objother.m_bDefaultForwardImmediatelyToVoicemail;
		this.m_bTemporaryForwardImmediately = objother.m_bTemporaryForwardImmediately;
		this.m_bTemporaryForwardImmediatelyToVoicemail = objother.m_bTemporaryForwardImmediatelyToVoicemail;
		this.m_bForwardDelayed = objother.m_bForwardDelayed;
		this.m_iForwardDelayedTimeout = objother.m_iForwardDelayedTimeout;
		this.m_bForwardDelayedToVoicemail = objother.m_bForwardDelayedToVoicemail;
		this.m_bForwardOnBusy = objother.m_bForwardOnBusy;
		this.m_bForwardOnBusyToVoicemail = objother.m_bForwardOnBusyToVoicemail;
		this.m_bRecordingEnabled = objother.m_bRecordingEnabled;
		this.m_bRecordAllCalls = objother.m_bRecordAllCalls;
		this.m_bStoreCallbackToSeparateFile = objother.m_bStoreCallbackToSeparateFile;
		this.m_bAppSharingAllowed = objother.m_bAppSharingAllowed;
		this.m_bAppSharingEnabled = objother.m_bAppSharingEnabled;
		this.m_bUseVanityNumbers = objother.m_bUseVanityNumbers;
		this.m_bEditSkinModeAllowed = objother.m_bEditSkinModeAllowed;
		this.m_bSkinChangeAllowed = objother.m_bSkinChangeAllowed;
		this.m_bMaximizeOnSecondCall = objother.m_bMaximizeOnSecondCall;
		this.m_bDontShowEnterEditDlg = objother.m_bDontShowEnterEditDlg;
		this.m_bMinimizeToTrayIcon = objother.m_bMinimizeToTrayIcon;
		this.m_bCallNotificationInTray = objother.m_bCallNotificationInTray;
		this.m_bCallNotificationInTrayN = objother.m_bCallNotificationInTrayN;
		this.m_bMinimizeWhenInactive = objother.m_bMinimizeWhenInactive;
		this.m_bAlwaysOnTop = objother.m_bAlwaysOnTop;
		this.m_bPopUpOnIncomingCall = objother.m_bPopUpOnIncomingCall;
		this.m_bPopUpWhenActive = objother.m_bPopUpWhenActive;
		this.m_bAcceptCallsWithReturn = objother.m_bAcceptCallsWithReturn;
		this.m_bEnableNumLock = objother.m_bEnableNumLock;
		this.m_bTransferViaHookOn = objother.m_bTransferViaHookOn;
		this.m_iDefaultCheckVoicemail = objother.m_iDefaultCheckVoicemail;
		this.m_iRingingInternalInterval = objother.m_iRingingInternalInterval;
		this.m_iRingingExternalInterval = objother.m_iRingingExternalInterval;
		this.m_iRingingInternalLevel = objother.m_iRingingInternalLevel;
		this.m_iRingingExternalLevel = objother.m_iRingingExternalLevel;
		this.m_bSignalGroupNotificationCall = objother.m_bSignalGroupNotificationCall;
		this.m_bEnableKnockingSound = objother.m_bEnableKnockingSound;
		this.m_iCtiRingingMode = objother.m_iCtiRingingMode;
		this.m_bUsePhoneHeadset = objother.m_bUsePhoneHeadset;
		this.m_bEnableCallRoutingManager = objother.m_bEnableCallRoutingManager;
		this.m_bEnableGraphicalScriptEditor = objother.m_bEnableGraphicalScriptEditor;
		this.m_bEnableMobileExtensionUse = objother.m_bEnableMobileExtensionUse;
		this.m_bEnableLocalSettings = objother.m_bEnableLocalSettings;
		this.m_bEnableSoundWizard = objother.m_bEnableSoundWizard;
		this.m_bEnableUserProfile = objother.m_bEnableUserProfile;
		this.m_bEnableForwardings = objother.m_bEnableForwardings;
		this.m_bUserDefinedEncryptionAllowed = objother.m_bUserDefinedEncryptionAllowed;
		this.m_bUserVideoAllowed = objother.m_bUserVideoAllowed;
		this.m_bUseIMClientAllowed = objother.m_bUseIMClientAllowed;
		this.m_bUploadOwnUserPictureAllowed = objother.m_bUploadOwnUserPictureAllowed;
		this.m_bChangeOwnUserPictureAllowed = objother.m_bChangeOwnUserPictureAllowed;
		this.m_bChangeLineNumbersAllowed = objother.m_bChangeLineNumbersAllowed;
		this.m_CtiMasterLastIP = objother.m_CtiMasterLastIP;
		this.m_CtiSlaveLastIP = objother.m_CtiSlaveLastIP;
		this.m_bAlwaysAutoredial = objother.m_bAlwaysAutoredial;
		this.m_iAutoredialTimeout = objother.m_iAutoredialTimeout;
		this.m_bEnableEditGlobalPhonebook = objother.m_bEnableEditGlobalPhonebook;
		this.m_iNumberOfRedirectionKeys = objother.m_iNumberOfRedirectionKeys;
		this.m_iNumberOfSpecialRelationEntries = objother.m_iNumberOfSpecialRelationEntries;
		this.m_iNumberOfRingingSoundSettingEntries = objother.m_iNumberOfRingingSoundSettingEntries;
		this.m_sDefaultForwardImmediatelyDialNumber = objother.m_sDefaultForwardImmediatelyDialNumber;
		this.m_sTemporaryForwardImmediatelyDialNumber = objother.m_sTemporaryForwardImmediatelyDialNumber;
		this.m_sForwardDelayedDialnumber = objother.m_sForwardDelayedDialnumber;
		this.m_sForwardOnBusyDialnumber = objother.m_sForwardOnBusyDialnumber;
		this.m_szRecordedCallsFolder = objother.m_szRecordedCallsFolder;
		this.m_szSkinName = objother.m_szSkinName;
		this.m_szRingingSoundInternal = objother.m_szRingingSoundInternal;
		this.m_szRingingSoundExternal = objother.m_szRingingSoundExternal;
		return true;
	}

	/// <summary>
	/// Uses the same Destroy-then-Free order as Helper.ReleasePhoneSettingsBlob; with m_Blob
	/// already null, both calls are skipped.
	/// </summary>
	private unsafe void ReleaseBlob()
	{
		SClPrivateUserAttributes* pBlob;
		pBlob = this.m_Blob;
		if (pBlob != null)
		{
			SettingsBlock.Destroy(pBlob);
			SettingsBlock.Free(pBlob);
		}
		this.m_Blob = null;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// new string(char*) reads up to the first '\0', so s must point to a terminated UTF-16 string;
	/// for example, 'A','B','\0','C' gives "AB". A null pointer raises a plain System.Exception.
	/// </summary>
	private unsafe string Convertwchar_tToString(char* s)
	{
		if (s == null)
		{
			throw new System.Exception("You need to pass a non-null __wchar_t*");
		}
		return new string(s);
	}

	/// <summary>
	/// Replaces the list rather than resizing it: old entries are dropped and each slot gets a new
	/// CLineKeySetting. For example, 3 gives three fresh entries, count 3 and result 3; 0 gives an
	/// empty array and result 0; -1 returns -1 and leaves the array and count as they were.
	/// </summary>
	private int SetLineKeyNumber(int LineKeyNumber)
	{
		int i;
		int result;

		result = -1;
		if (LineKeyNumber >= 0)
		{
			this.m_LineKeySettings = new CLineKeySetting[LineKeyNumber];
			i = 0;
			if (0 < LineKeyNumber)
			{
				do
				{
					this.m_LineKeySettings[i] = new CLineKeySetting();
					i = i + 1;
				}
				while (i < LineKeyNumber);
			}
			result = LineKeyNumber;
			this.m_iNumberOfLineKeys = LineKeyNumber;
		}

		return result;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber, applied to m_UrlKeySettings and m_iNumberOfUrlKeys.
	/// </summary>
	private int SetUrlKeyNumber(int UrlKeyNumber)
	{
		int i;
		int result;

		result = -1;
		if (UrlKeyNumber >= 0)
		{
			this.m_UrlKeySettings = new CUrlSetting[UrlKeyNumber];
			i = 0;
			if (0 < UrlKeyNumber)
			{
				do
				{
					this.m_UrlKeySettings[i] = new CUrlSetting();
					i = i + 1;
				}
				while (i < UrlKeyNumber);
			}
			result = UrlKeyNumber;
			this.m_iNumberOfUrlKeys = UrlKeyNumber;
		}

		return result;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber, applied to m_HotkeySettings and m_iNumberOfHotkeys.
	/// </summary>
	private int SetHotkeyNumber(int HotkeyNumber)
	{
		int i;
		int result;

		result = -1;
		if (HotkeyNumber >= 0)
		{
			this.m_HotkeySettings = new HotKeyStruct[HotkeyNumber];
			i = 0;
			if (0 < HotkeyNumber)
			{
				do
				{
					this.m_HotkeySettings[i] = new HotKeyStruct();
					i = i + 1;
				}
				while (i < HotkeyNumber);
			}
			result = HotkeyNumber;
			this.m_iNumberOfHotkeys = HotkeyNumber;
		}

		return result;
	}

	/// <summary>
	/// Unlike the other setters, a negative count is not rejected: the array stays as it was, but
	/// m_iNumberOfNameKeys and the result both take the negative value, so -2 gives -2. For 0 or
	/// more it behaves like SetLineKeyNumber.
	/// </summary>
	private int SetNameKeyNumber(int NameKeyNumber)
	{
		int i;

		if (NameKeyNumber >= 0)
		{
			this.m_NameKeySettings = new CNameKeySetting[NameKeyNumber];
			i = 0;
			if (0 < NameKeyNumber)
			{
				do
				{
					this.m_NameKeySettings[i] = new CNameKeySetting();
					i = i + 1;
				}
				while (i < NameKeyNumber);
			}
		}

		this.m_iNumberOfNameKeys = NameKeyNumber;
		return NameKeyNumber;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber, for m_PhoneSettings and m_iNumberOfPhoneSettings.
	/// </summary>
	private int SetPhoneSettingsNumber(int PhoneSettingsNumber)
	{
		int i;
		int result;

		result = -1;
		if (PhoneSettingsNumber >= 0)
		{
			this.m_PhoneSettings = new CPhoneSettings[PhoneSettingsNumber];
			i = 0;
			if (0 < PhoneSettingsNumber)
			{
				do
				{
					this.m_PhoneSettings[i] = new CPhoneSettings();
					i = i + 1;
				}
				while (i < PhoneSettingsNumber);
			}
			result = PhoneSettingsNumber;
			this.m_iNumberOfPhoneSettings = PhoneSettingsNumber;
		}

		return result;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber; the count goes to m_iNumberOfRedirectionKeys.
	/// </summary>
	private int SetRedirectionHistoryNumber(int nRedirectionHistoryNumber)
	{
		int i;
		int result;

		result = -1;
		if (nRedirectionHistoryNumber >= 0)
		{
			this.m_RedirectionHistoryArray = new CHistoryEntry[nRedirectionHistoryNumber];
			i = 0;
			if (0 < nRedirectionHistoryNumber)
			{
				do
				{
					this.m_RedirectionHistoryArray[i] = new CHistoryEntry();
					i = i + 1;
				}
				while (i < nRedirectionHistoryNumber);
			}
			result = nRedirectionHistoryNumber;
			this.m_iNumberOfRedirectionKeys = nRedirectionHistoryNumber;
		}

		return result;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber; the count goes to m_iNumberOfRingingSoundSettingEntries.
	/// </summary>
	private int SetRingingSoundSettingsNumber(int nRingingSoundSettingsNumber)
	{
		int i;
		int result;

		result = -1;
		if (nRingingSoundSettingsNumber >= 0)
		{
			this.m_RingingSoundArray = new CRingingSoundSetting[nRingingSoundSettingsNumber];
			i = 0;
			if (0 < nRingingSoundSettingsNumber)
			{
				do
				{
					this.m_RingingSoundArray[i] = new CRingingSoundSetting();
					i = i + 1;
				}
				while (i < nRingingSoundSettingsNumber);
			}
			result = nRingingSoundSettingsNumber;
			this.m_iNumberOfRingingSoundSettingEntries = nRingingSoundSettingsNumber;
		}

		return result;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber; the count goes to m_iNumberOfSpecialRelationEntries.
	/// </summary>
	private int SetSpecialRelationNumber(int nSpecialRelationNumber)
	{
		int i;
		int result;

		result = -1;
		if (nSpecialRelationNumber >= 0)
		{
			this.m_SpecialRelation = new CSpecialRelation[nSpecialRelationNumber];
			i = 0;
			if (0 < nSpecialRelationNumber)
			{
				do
				{
					this.m_SpecialRelation[i] = new CSpecialRelation();
					i = i + 1;
				}
				while (i < nSpecialRelationNumber);
			}
			result = nSpecialRelationNumber;
			this.m_iNumberOfSpecialRelationEntries = nSpecialRelationNumber;
		}

		return result;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber, for m_Tabs and m_iNumberOfTabs.
	/// </summary>
	private int SetTabCount(int numberOfTabs)
	{
		int i;
		int result;

		result = -1;
		if (numberOfTabs >= 0)
		{
			this.m_Tabs = new CTab[numberOfTabs];
			i = 0;
			if (0 < numberOfTabs)
			{
				do
				{
					this.m_Tabs[i] = new CTab();
					i = i + 1;
				}
				while (i < numberOfTabs);
			}
			result = numberOfTabs;
			this.m_iNumberOfTabs = numberOfTabs;
		}

		return result;
	}

	/// <summary>
	/// Same rule as SetLineKeyNumber, for m_CallbackOnBusyItems and its count; the default
	/// constructor gives that field no array, so it holds null until something assigns it.
	/// </summary>
	private int SetCallbackItemCount(int numberOfCallbacks)
	{
		int i;
		int result;

		result = -1;
		if (numberOfCallbacks >= 0)
		{
			this.m_CallbackOnBusyItems = new CCallbackOnBusyItem[numberOfCallbacks];
			i = 0;
			if (0 < numberOfCallbacks)
			{
				do
				{
					this.m_CallbackOnBusyItems[i] = new CCallbackOnBusyItem();
					i = i + 1;
				}
				while (i < numberOfCallbacks);
			}
			result = numberOfCallbacks;
			this.m_iNumberOfCallbackOnBusyItems = numberOfCallbacks;
		}

		return result;
	}

	/// <summary>
	/// SaveSettings runs first on every call; then GetBlobSize is asked about m_Blob and its result
	/// is cast to int. For a copy-constructed or disposed object, m_Blob is null when passed.
	/// </summary>
	public unsafe int GetSizeOfBLOB()
	{
		SaveSettings();
		int size;
		size = (int) SettingsBlock.GetBlobSize(this.m_Blob);
		GC.KeepAlive(this);
		return size;
	}

	/// <summary>
	/// Only disposing == true frees m_Blob; an override that skips this base call leaves the block
	/// unreleased.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.ReleaseBlob();
		}
	}

	/// <summary>
	/// A second call finds m_Blob null and frees nothing.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}


}


}

namespace vc.cppcli.attributes.d
{
using System;

/// <summary>
/// May appear several times on one assembly; the constructor ignores name, so an instance carries
/// no data.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal class CppInlineNamespaceAttribute: Attribute
{
public CppInlineNamespaceAttribute(string name): base()
{
}
}


}

namespace vc.cppcli.attributes.g
{
using System;

/// <summary>
/// Same shape as the attribute in vc.cppcli.attributes.d, but a separate type because its namespace
/// differs.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal class CppInlineNamespaceAttribute: Attribute
{
public CppInlineNamespaceAttribute(string name): base()
{
}
}


}
