using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Globalization;

namespace Syvato.Client.Outlook.Exceptions
{
    /// <summary>
    /// Exception class to handle all the Syvato Specific Exceptions.
    /// The class derives from standard Exception class.
    /// </summary>
    [Serializable]
    class SyvatoException : Exception, ISerializable
    {
        /// <summary>
        /// Message for Syvato Client Exception.
        /// </summary>        
        private const string validationMessage = "Syvato Exceptions";

        /// <summary>
        /// Default Conctructor without message.
        /// </summary>
        public SyvatoException():base(SyvatoException.validationMessage){}

        /// <summary>
        /// Default Constructor with message.
        /// </summary>
        /// <param name="auxMessage">Exception Message</param>
        public SyvatoException(string auxMessage)
            : base(
                    String.Format(
                                    CultureInfo.CurrentCulture,
                                    "{0} - {1}",
                                    SyvatoException.validationMessage,
                                    auxMessage)
            ) {}

        /// <summary>
        /// Constructor to include the derived exception, if any and the generic syvato exception message
        /// </summary>
        /// <param name="auxMessage">Exception Message</param>
        /// <param name="inner">Derived exception</param>
        public SyvatoException(string auxMessage, Exception inner)
            : 
            base(String.Format(
                CultureInfo.CurrentCulture,
                "{0} - {1}",
                SyvatoException.validationMessage,
                auxMessage),
                inner ) {}

        /// <summary>
        /// Constructor
        /// </summary>
        protected SyvatoException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
