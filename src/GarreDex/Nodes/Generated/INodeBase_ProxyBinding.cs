/*
 * Binds the INodeBase interface to a dotnow script instance. InitializeProxy stores the domain and
 * the instance, and Instance returns that instance. No interface members are forwarded here.
 */
using System;
using dotnow;
using dotnow.Interop;

namespace GarreDex.Nodes.Generated{
    [CLRProxyBinding(typeof(global::GarreDex.Nodes.INodeBase))]
    [Generated]
    public class INodeBase_ProxyBinding : global::GarreDex.Nodes.INodeBase, ICLRProxy{
        dotnow.AppDomain appDomain;
        CLRInstance instance;

        public dotnow.CLRInstance Instance{
            get { return instance; }
        } 

        public void InitializeProxy(dotnow.AppDomain domain, CLRInstance instance){
            this.appDomain = domain;
            this.instance = instance;
        }
    }
}
