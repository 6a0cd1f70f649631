namespace QuaviNor.Reg.Trial {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void b1CompletedEventHandler(object sender, b1CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void t1CompletedEventHandler(object sender, t1CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void t2CompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void t3CompletedEventHandler(object sender, t3CompletedEventArgs e);
}

namespace QuaviNor.Reg.Trial {
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Client of the vendor's trial service. Its URL is the setting QuaviNor.Reg.Trial in the
    /// program's .config.
    /// </summary>
    [WebServiceBinding(Name = "TrialSoap", Namespace = "urn:QuaviNor.Reg")]
    public class Trial : SoapHttpClientProtocol {
        public Header HeaderValue;

        public Trial() {
            string url = ConfigurationManager.AppSettings["QuaviNor.Reg.Trial"];
            if (url != null) this.Url = url;
        }

        [SoapHeader("HeaderValue")]
        [SoapDocumentMethod("urn:QuaviNor.Reg/t1", RequestNamespace = "urn:QuaviNor.Reg", ResponseNamespace = "urn:QuaviNor.Reg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string t1(string product) {
            return (string)this.Invoke("t1", new object[] { product })[0];
        }

        [SoapHeader("HeaderValue")]
        [SoapDocumentMethod("urn:QuaviNor.Reg/t2", RequestNamespace = "urn:QuaviNor.Reg", ResponseNamespace = "urn:QuaviNor.Reg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void t2(string trialId) {
            this.Invoke("t2", new object[] { trialId });
        }

        [SoapHeader("HeaderValue")]
        [SoapDocumentMethod("urn:QuaviNor.Reg/t3", RequestNamespace = "urn:QuaviNor.Reg", ResponseNamespace = "urn:QuaviNor.Reg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string t3(string trialId) {
            return (string)this.Invoke("t3", new object[] { trialId })[0];
        }
    }

    /// <summary>The machine (s1) and the user (s2) that try the program.</summary>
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

    public class t1CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal t1CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public string Result { get { this.RaiseExceptionIfNecessary(); return (string)this.results[0]; } }
    }

    public class t3CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal t3CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public string Result { get { this.RaiseExceptionIfNecessary(); return (string)this.results[0]; } }
    }
}
