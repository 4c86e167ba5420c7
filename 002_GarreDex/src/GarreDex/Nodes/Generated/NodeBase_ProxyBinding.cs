/*
 * Lets interpreted code loaded through dotnow subclass NodeBase: each overridden member forwards
 * to the interpreted instance's method of the same name, which is looked up by name on first use
 * and then cached. InitializeProxy must run before the forwarding members, because they read
 * instance. The void methods and Validate each use a flag to spot the interpreted override calling
 * back into the proxy. That call then goes to the NodeBase implementation, or for MakeIO does
 * nothing, instead of invoking the interpreted method again. The two property getters have no such
 * flag and return defaults when no method is found.
 */
using System;
using System.Reflection;
using dotnow;
using dotnow.Interop;

namespace GarreDex.Nodes.Generated
{ 
    [GeneratedAttribute]
    [CLRProxyBinding(typeof(global::NodeBase))]
    public class NodeBase_ProxyBinding : global::NodeBase, ICLRProxy
    {
        private dotnow.AppDomain appDomain;
        private CLRInstance instance;
        public CLRInstance Instance { get { return this.instance; } }
        /// <summary>
        /// Cached method handles, one per forwarded member. A null handle means the method was not
        /// looked up yet or was not found, so a missing method is looked up again on every call.
        /// </summary>
        private MethodBase clrTarget_MakeIO01;
        /// <summary>
        /// Set while the matching interpreted method runs; a call that arrives while it is set goes
        /// to the base behavior.
        /// </summary>
        private bool m_MakeIOIsCallFromInstance;
        private MethodBase clrTarget_Validate11;
        private bool m_ValidateIsCallFromInstance;
        private MethodBase clrTarget_DestroyNode21;
        private bool m_DestroyNodeIsCallFromInstance;
        private MethodBase clrTarget_SetExtraData31;
        private bool m_SetExtraDataIsCallFromInstance;
        private MethodBase clrTarget_SetExtraDataAfterCompileIO41;
        private bool m_SetExtraDataAfterCompileIOIsCallFromInstance;
        private MethodBase clrTarget_get_NodeClassGuid51;
        private MethodBase clrTarget_get_NodeClassName61;


        /// <summary>
        /// Both constructors only pass their arguments on to NodeBase; the interpreted instance is
        /// attached later through InitializeProxy.
        /// </summary>
        public NodeBase_ProxyBinding(NodeTree nodeTree, Guid nodeInstanceGuid):base(nodeTree, nodeInstanceGuid)
        {}


        public NodeBase_ProxyBinding(NodeTree nodeTree, Guid nodeInstanceGuid, GarreDex.Nodes.FileIO.NodeFileEntry nodeFileEntry, System.Collections.Generic.List<NodeFactory.VarType> inputTypes, System.Collections.Generic.List<NodeFactory.VarType> outputTypes, NodeBase.VarMode varMode):base(nodeTree, nodeInstanceGuid, nodeFileEntry, inputTypes, outputTypes, varMode)
        {}


        /// <summary>
        /// Yields an empty Guid when the interpreted type has no get_NodeClassGuid; otherwise the
        /// invoked method's result is cast to Guid.
        /// </summary>
        public override Guid NodeClassGuid
        {
            get {
                if (this.clrTarget_get_NodeClassGuid51 == null)
                {
                    this.clrTarget_get_NodeClassGuid51 = this.instance.Type.GetMethod("get_NodeClassGuid");
                }
                if (this.clrTarget_get_NodeClassGuid51 == null)
                {
                    return default(Guid);
                }
                return (global::System.Guid)this.clrTarget_get_NodeClassGuid51.Invoke(this.instance, new object[] {});
            }
        }

        /// <summary>
        /// Returns null when the interpreted type has no get_NodeClassName.
        /// </summary>
        public override string NodeClassName
        {
            get {
                if (this.clrTarget_get_NodeClassName61 == null)
                {
                    this.clrTarget_get_NodeClassName61 = this.instance.Type.GetMethod("get_NodeClassName");
                }
                if (this.clrTarget_get_NodeClassName61 == null)
                {
                    return null;
                }
                return (global::System.String)this.clrTarget_get_NodeClassName61.Invoke(this.instance, new object[] {});
            }
        }

        /// <summary>
        /// Stores the interpreted counterpart. Until this runs, instance is null, and MakeIO,
        /// DestroyNode and both SetExtraData methods return without doing anything.
        /// </summary>
        public void InitializeProxy(dotnow.AppDomain domain, CLRInstance instance)
        {
            this.appDomain = domain;
            this.instance = instance;
        }
        /// <summary>
        /// Unlike the other void members, it never calls the base MakeIO. With no instance, no
        /// target method or a re-entrant call, it returns having done nothing.
        /// </summary>
        protected override void MakeIO(GarreDex.Nodes.FileIO.NodeFileEntry nodeFileEntry)
        {
            if ((object)this.instance == null)
            {
                return;
            }
            if (this.clrTarget_MakeIO01 == null)
            {
                this.clrTarget_MakeIO01 = this.instance.Type.GetMethod("MakeIO");
            }
            if (this.clrTarget_MakeIO01 == null || this.m_MakeIOIsCallFromInstance)
            {
                return;
            }
            // The flag is cleared in finally, so an exception from the interpreted method does not
            // leave later calls routed away from it.
            this.m_MakeIOIsCallFromInstance = true;
            try
            {
                this.clrTarget_MakeIO01.Invoke(this.instance, new object[] {nodeFileEntry});
            }
            finally
            {
                this.m_MakeIOIsCallFromInstance = false;
            }
        }

        /// <summary>
        /// Example: the interpreted Validate calls base.Validate(). That reaches this override with
        /// the flag set, so it returns NodeBase.Validate instead of invoking the interpreted method
        /// again.
        /// </summary>
        public override bool Validate()
        {
            if (this.clrTarget_Validate11 == null)
            {
                this.clrTarget_Validate11 = this.instance.Type.GetMethod("Validate");
            }
            if (this.clrTarget_Validate11 == null || this.m_ValidateIsCallFromInstance)
            {
                // Clears the flag before the base call, so a nested call made by the base
                // implementation would again be forwarded to the interpreted method.
                this.m_ValidateIsCallFromInstance = false;
                return base.Validate();
            }
            this.m_ValidateIsCallFromInstance = true;
            try
            {
                return (global::System.Boolean)this.clrTarget_Validate11.Invoke(this.instance, new object[] {});
            }
            finally
            {
                this.m_ValidateIsCallFromInstance = false;
            }
        }

        /// <summary>
        /// Returns without calling base.DestroyNode when no instance is attached. With an instance
        /// but no interpreted DestroyNode, the base version runs.
        /// </summary>
        public override void DestroyNode()
        {
            if ((object)this.instance == null)
            {
                return;
            }
            if (this.clrTarget_DestroyNode21 == null)
            {
                this.clrTarget_DestroyNode21 = this.instance.Type.GetMethod("DestroyNode");
            }
            if (this.clrTarget_DestroyNode21 == null || this.m_DestroyNodeIsCallFromInstance)
            {
                this.m_DestroyNodeIsCallFromInstance = false;
                base.DestroyNode();
                return;
            }
            this.m_DestroyNodeIsCallFromInstance = true;
            try
            {
                this.clrTarget_DestroyNode21.Invoke(this.instance, new object[] {});
            }
            finally
            {
                this.m_DestroyNodeIsCallFromInstance = false;
            }
        }

        /// <summary>
        /// Forwards the string unchanged as the single argument; with no interpreted SetExtraData
        /// or on re-entry, the base version gets it.
        /// </summary>
        public override void SetExtraData(string extraData)
        {
            if ((object)this.instance == null)
            {
                return;
            }
            if (this.clrTarget_SetExtraData31 == null)
            {
                this.clrTarget_SetExtraData31 = this.instance.Type.GetMethod("SetExtraData");
            }
            if (this.clrTarget_SetExtraData31 == null || this.m_SetExtraDataIsCallFromInstance)
            {
                this.m_SetExtraDataIsCallFromInstance = false;
                base.SetExtraData(extraData);
                return;
            }
            this.m_SetExtraDataIsCallFromInstance = true;
            try
            {
                this.clrTarget_SetExtraData31.Invoke(this.instance, new object[] {extraData});
            }
            finally
            {
                this.m_SetExtraDataIsCallFromInstance = false;
            }
        }

        /// <summary>
        /// Follows the same pattern as SetExtraData, for the interpreted
        /// SetExtraDataAfterCompileIO.
        /// </summary>
        public override void SetExtraDataAfterCompileIO(string extraData)
        {
            if ((object)this.instance == null)
            {
                return;
            }
            if (this.clrTarget_SetExtraDataAfterCompileIO41 == null)
            {
                this.clrTarget_SetExtraDataAfterCompileIO41 = this.instance.Type.GetMethod("SetExtraDataAfterCompileIO");
            }
            if (this.clrTarget_SetExtraDataAfterCompileIO41 == null || this.m_SetExtraDataAfterCompileIOIsCallFromInstance)
            {
                this.m_SetExtraDataAfterCompileIOIsCallFromInstance = false;
                base.SetExtraDataAfterCompileIO(extraData);
                return;
            }
            this.m_SetExtraDataAfterCompileIOIsCallFromInstance = true;
            try
            {
                this.clrTarget_SetExtraDataAfterCompileIO41.Invoke(this.instance, new object[] {extraData});
            }
            finally
            {
                this.m_SetExtraDataAfterCompileIOIsCallFromInstance = false;
            }
        }
    }
}
