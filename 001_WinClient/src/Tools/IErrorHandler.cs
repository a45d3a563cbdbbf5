/*
 * Contract for an object that takes an exception and handles it.
 */
using System;

namespace WinClient.Tools
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
