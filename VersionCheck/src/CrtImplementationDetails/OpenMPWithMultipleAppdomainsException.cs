namespace CrtImplementationDetails
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The exception that is thrown when loading an OpenMP assembly into multiple AppDomains
    /// </summary>
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the OpenMPWithMultipleAppdomainsException class.
        /// </summary>
        public OpenMPWithMultipleAppdomainsException() { }

        /// <summary>
        /// Initializes a new instance of the OpenMPWithMultipleAppdomainsException class with serialized data.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
