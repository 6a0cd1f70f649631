namespace QuaviNor.Reg.License {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void b1CompletedEventHandler(object sender, b1CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void s2CompletedEventHandler(object sender, s2CompletedEventArgs e);
}

namespace QuaviNor.Reg.License {
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Client of the vendor's licence service. Its URL is the setting QuaviNor.Reg.License in the
    /// program's .config.
    /// </summary>
    [WebServiceBinding(Name = "LicenseSoap", Namespace = "urn:QuaviNor.Reg")]
    public class License : SoapHttpClientProtocol {
        public Header HeaderValue;
        private SendOrPostCallback b1OperationCompleted;
        private SendOrPostCallback s2OperationCompleted;
        public event b1CompletedEventHandler b1Completed;
        public event s2CompletedEventHandler s2Completed;

        public License() {
            string url = ConfigurationManager.AppSettings["QuaviNor.Reg.License"];
            if (url != null) this.Url = url;
        }

        [SoapHeader("HeaderValue")]
        [SoapDocumentMethod("urn:QuaviNor.Reg/b1", RequestNamespace = "urn:QuaviNor.Reg", ResponseNamespace = "urn:QuaviNor.Reg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool b1() {
            return (bool)this.Invoke("b1", new object[0])[0];
        }

        public void b1Async() {
            if (b1OperationCompleted == null) b1OperationCompleted = new SendOrPostCallback(Onb1OperationCompleted);
            this.InvokeAsync("b1", new object[0], b1OperationCompleted, null);
        }

        private void Onb1OperationCompleted(object arg) {
            InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)arg;
            if (b1Completed != null) b1Completed(this, new b1CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }

        [SoapHeader("HeaderValue")]
        [SoapDocumentMethod("urn:QuaviNor.Reg/s2", RequestNamespace = "urn:QuaviNor.Reg", ResponseNamespace = "urn:QuaviNor.Reg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool s2(string code) {
            return (bool)this.Invoke("s2", new object[] { code })[0];
        }

        public void s2Async(string code) {
            if (s2OperationCompleted == null) s2OperationCompleted = new SendOrPostCallback(Ons2OperationCompleted);
            this.InvokeAsync("s2", new object[] { code }, s2OperationCompleted, null);
        }

        private void Ons2OperationCompleted(object arg) {
            InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)arg;
            if (s2Completed != null) s2Completed(this, new s2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }

    /// <summary>The licence key (s1) and the e-mail address (s2).</summary>
    [XmlRoot(Namespace = "urn:QuaviNor.Reg", IsNullable = false)]
    public class Header : SoapHeader {
        public string s1;
        public string s2;
    }

    public class b1CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal b1CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return (bool)this.results[0]; } }
    }

    public class s2CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal s2CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return (bool)this.results[0]; } }
    }
}
