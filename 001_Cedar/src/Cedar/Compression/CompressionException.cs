/*
 * Defines the exception for compression failures, passing its own type, module name, numeric code,
 * code name and a caller-supplied parameter to CedarModuleException.
 */
using System;

using Cedar;

namespace Cedar.Compression
{
    enum CompressionExceptionCode
    {
        ModuleZLib = 0
    }

    sealed class CompressionException : CedarModuleException
    {
        static string ExceptionModule;
        CompressionExceptionCode compressionExcCode;

        /// <summary>
        /// For example, ModuleZLib passes code 0 and the name "ModuleZLib".
        /// </summary>
        public CompressionException(
            CompressionExceptionCode excCode,
            Object excParam)
            :
            base(
                typeof(CompressionException),
                ExceptionModule,
                (int) excCode,
                excCode.ToString(),
                excParam)
        {
            this.compressionExcCode = excCode;
        }
    }
}
