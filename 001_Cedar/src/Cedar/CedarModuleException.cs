using System;

namespace Cedar
{
    /// <summary>
    /// Base of the modules' exceptions: the message names the module, the code's name and number,
    /// and the parameters that go with it.
    /// </summary>
    public class CedarModuleException : Exception
    {
        protected CedarModuleException(
            Type excType,
            string excModule,
            int excCode,
            string excCodeName,
            Object excParam)
            :
            this(excType, excModule, excCode, null, excCodeName, new Object[] { excParam })
        {
        }

        protected CedarModuleException(
            Type excType,
            string excModule,
            int excCode,
            Exception innerException,
            string excCodeName,
            Object[] excParams)
            :
            base(
                String.Format("{0} {1}: {2} ({3}) [{4}]",
                              excType.Name, excModule, excCodeName, excCode,
                              String.Join(", ", excParams)),
                innerException)
        {
        }
    }
}
