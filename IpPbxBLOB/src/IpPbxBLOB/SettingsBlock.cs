namespace IpPbxBLOB
{
using System;
using System.Runtime.InteropServices;


/// <summary>
/// Native helpers for the settings block: allocation, construction and destruction in place, and
/// the size of the BLOB that a block stands for.
/// </summary>
internal static unsafe class SettingsBlock
{

	public static void* Allocate(uint size)
	{
		return (void*) Marshal.AllocHGlobal((int) size);
	}

	public static void Free(void* p)
	{
		Marshal.FreeHGlobal((IntPtr) p);
	}

	/// <summary>
	/// Constructs a default block in place: every count and flag 0, every string an owned empty
	/// string, so that LoadSettings never reads a null string.
	/// </summary>
	public static SClPrivateUserAttributes* Construct(SClPrivateUserAttributes* p)
	{
		*p = default(SClPrivateUserAttributes);
		foreach (char** s in Strings(p))
		{
			*s = ReplaceString(null, "");
		}
		return p;
	}

	/// <summary>
	/// Destroys the block in place: frees the strings it owns; the caller frees the block itself.
	/// </summary>
	public static void Destroy(SClPrivateUserAttributes* p)
	{
		foreach (char** s in Strings(p))
		{
			Marshal.FreeHGlobal((IntPtr) (*s));
			*s = null;
		}
	}

	/// <summary>
	/// The size in bytes of the BLOB: the fixed part plus each string's UTF-16 bytes and terminator.
	/// </summary>
	public static uint GetBlobSize(SClPrivateUserAttributes* p)
	{
		uint size = (uint) sizeof(SClPrivateUserAttributes);
		foreach (char** s in Strings(p))
		{
			size = size + (uint) ((new string(*s).Length + 1) * sizeof(char));
		}
		return size;
	}

	/// <summary>
	/// Frees an owned string and returns an owned copy of value in its place.
	/// </summary>
	public static char* ReplaceString(char* old, string value)
	{
		Marshal.FreeHGlobal((IntPtr) old);
		return (char*) Marshal.StringToHGlobalUni(value);
	}

	private static char**[] Strings(SClPrivateUserAttributes* p)
	{
		return new char**[] {
			&p->m_sDefaultForwardImmediatelyDialNumber,
			&p->m_sTemporaryForwardImmediatelyDialNumber,
			&p->m_sForwardDelayedDialnumber,
			&p->m_sForwardOnBusyDialnumber,
			&p->m_szRecordedCallsFolder,
			&p->m_szSkinName,
			&p->m_szRingingSoundInternal,
			&p->m_szRingingSoundExternal };
	}
}


}
