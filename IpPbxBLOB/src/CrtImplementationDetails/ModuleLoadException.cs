/*
 * An exception type whose constructors pass message, inner exception or serialization data
 * straight to System.Exception; the Nested constant is text for an exception raised after the
 * primary one that stopped a C++ module from loading.
 */
using IpPbxBLOB;
namespace CrtImplementationDetails
{
using System;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security.Permissions;



[Serializable]
internal class ModuleLoadException: System.Exception
{

	protected ModuleLoadException(SerializationInfo info, StreamingContext context): base(info, context)
	{
	}

	public ModuleLoadException(string message, System.Exception innerException): base(message, innerException)
	{
	}

	public ModuleLoadException(string message): base(message)
	{
	}

	public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
}


}
