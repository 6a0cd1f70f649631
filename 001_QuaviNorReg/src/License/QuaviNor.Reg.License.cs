namespace QuaviNor.Reg.License {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void b1CompletedEventHandler(object sender, b1CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void s2CompletedEventHandler(object sender, s2CompletedEventArgs e);
}
