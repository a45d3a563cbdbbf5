/*
 * Defines an exception that carries an integer error code and optional extra data, both fixed when
 * it is constructed.
 */
using System;

namespace QUAROZO.Domain.Services.Rest;

/// <summary>
///     Ausnahme, die von Rest-Services-Calls geworfen wird.
/// </summary>
public class WebserviceException : Exception
{
    public WebserviceException(int errorCode, object extendedData = null)
    {
        ErrorCode = errorCode;
        ExtendedData = extendedData;
    }

    public int ErrorCode { get; private set; }
    /// <summary>
    /// Null unless the thrower passes data; typed as object, so readers must cast it.
    /// </summary>
    public object ExtendedData { get; private set; }
}
