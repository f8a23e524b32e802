namespace CrtImplementationDetails
{
using System;
using System.Runtime.Serialization;



/// <summary>
/// Its name hides System.Exception inside namespace CrtImplementationDetails, so code there must
/// write System.Exception to reach the base type.
/// </summary>
[Serializable]
internal class Exception: System.Exception
{

	protected Exception(SerializationInfo info, StreamingContext context): base(info, context)
	{
	}

	public Exception(string message, System.Exception innerException): base(message, innerException)
	{
	}

	public Exception(string message): base(message)
	{
	}
}


}
