using System.Windows.Markup;

namespace Procedures
{
    public static class SerializationHelper
    {
        /// <summary>
        /// A procedure from its XAML file text.
        /// </summary>
        public static Procedure DeserializeProcedureFromString(string xml)
        {
            return (Procedure)XamlReader.Parse(xml);
        }
    }
}
