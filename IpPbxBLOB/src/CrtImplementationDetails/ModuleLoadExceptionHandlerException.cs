/*
 * Extends ModuleLoadException with a nested exception held beside the primary one in
 * InnerException. The nested exception crosses serialization under the key "NestedException":
 * GetObjectData writes it and the protected constructor reads it back, so the two keys must stay
 * equal. ToString joins the type, message, primary and nested exception texts into marked
 * sections.
 */
using IpPbxBLOB;
namespace CrtImplementationDetails
{
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;



[Serializable]
internal class ModuleLoadExceptionHandlerException: ModuleLoadException
{

	/// <summary>
	/// Placeholders are filled from ToString's array in order: 0 is the type, 1 the message, 2 the
	/// primary (inner) exception text and 3 the nested exception text.
	/// </summary>
	private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

	private System.Exception nestedException;

	protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context): base(info, context)
	{
		this.NestedException = (System.Exception) info.GetValue("NestedException", typeof(System.Exception));
	}

	public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException): base(message, innerException)
	{
		this.NestedException = nestedException;
	}

	public System.Exception NestedException
	{
		get
		{
			return this.nestedException;
		}
		set
		{
			this.nestedException = value;
		}
	}

	public override string ToString()
	{
		object[] arr;
		string s;
		string t;

		// A missing inner or nested exception gives an empty section; for example, with no nested
		// exception the nested markers enclose an empty line.
		if (InnerException != null)
		{
			t = InnerException.ToString();
		}
		else
		{
			t = "";
		}
		if (NestedException != null)
		{
			s = NestedException.ToString();
		}
		else
		{
			s = "";
		}
		arr = new object[4];
		arr[0] = GetType();
		if (Message != null)
		{
			arr[1] = Message;
		}
		else
		{
			arr[1] = "";
		}
		if (t != null)
		{
			arr[2] = t;
		}
		else
		{
			arr[2] = "";
		}
		if (s != null)
		{
			arr[3] = s;
		}
		else
		{
			arr[3] = "";
		}
		return string.Format(formatString, arr);
	}

	[SecurityCritical]
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("NestedException", NestedException, typeof(System.Exception));
	}
}


}
