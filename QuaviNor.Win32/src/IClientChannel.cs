/*
 * Declares a disposable request handler that accepts string, stream or object input, plus a
 * factory method.
 */
using System;
using System.IO;
namespace QuaviNor.Win32
{
    public interface IClientChannel : IDisposable
    {
        string HandleRequest(string request);
        string HandleRequest(Stream request);
        object HandleRequest(object request);
        IClientChannel Create();
    }
}
