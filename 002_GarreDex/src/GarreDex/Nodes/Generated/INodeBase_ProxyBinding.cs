/*
 * Proxy binding that lets interpreted code implement INodeBase through dotnow; it adds no members
 * of its own and only keeps the domain and instance passed to InitializeProxy.
 */
using System;
using dotnow;
using dotnow.Interop;

namespace GarreDex.Nodes.Generated
{ 
    [GeneratedAttribute]
    [CLRProxyBinding(typeof(global::INodeBase))]
    public class INodeBase_ProxyBinding : global::INodeBase, ICLRProxy
    {
        private dotnow.AppDomain appDomain;
        private CLRInstance instance;
        public CLRInstance Instance { get { return this.instance; } }

        public void InitializeProxy(dotnow.AppDomain domain, CLRInstance instance)
        {
            this.appDomain = domain;
            this.instance = instance;
        }
    }
}
