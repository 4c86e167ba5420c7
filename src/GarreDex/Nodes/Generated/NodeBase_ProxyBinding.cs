/*
 * Lets a script type run under dotnow override NodeBase. Each override looks up a method of the
 * same name on the script type by reflection, caches it, and invokes it on the bound instance.
 * InitializeProxy must run first, because it sets the instance that every forwarding call uses.
 * For each forwarded method, a flag marks a script call in progress. A call that comes back into
 * the proxy during that script call runs the NodeBase version instead of invoking the script
 * again. The two property getters fall back to default values when the script type lacks them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using dotnow;
using dotnow.Interop;

namespace GarreDex.Nodes.Generated{
    [CLRProxyBinding(typeof(global::GarreDex.Nodes.NodeBase))]
    [Generated]
    public class NodeBase_ProxyBinding : global::GarreDex.Nodes.NodeBase, ICLRProxy{
        dotnow.AppDomain appDomain;
        CLRInstance instance;

        /// <summary>
        /// Holds the script type's MakeIO, found by name only. It stays null until a lookup
        /// succeeds, so a failed lookup is repeated on every call.
        /// </summary>
        System.Reflection.MethodBase clrTarget_MakeIO01 = null;
        /// <summary>
        /// True only while the script's MakeIO is running, so that a nested MakeIO on this proxy
        /// stops instead of recursing.
        /// </summary>
        bool m_MakeIOIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_Validate11 = null;
        bool m_ValidateIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_DestroyNode21 = null;
        bool m_DestroyNodeIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_SetExtraData31 = null;
        bool m_SetExtraDataIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_SetExtraDataAfterCompileIO41 = null;
        bool m_SetExtraDataAfterCompileIOIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_InsertVisual51 = null;
        bool m_InsertVisualIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_OnCreatedByPasting61 = null;
        bool m_OnCreatedByPastingIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_OnCreatedBySearchDialog71 = null;
        bool m_OnCreatedBySearchDialogIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_GetExtraData81 = null;
        bool m_GetExtraDataIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_GetAssetReferences91 = null;
        bool m_GetAssetReferencesIsCallFromInstance = false;

        System.Reflection.MethodBase clrTarget_get_NodeClassGuid101 = null;
        System.Reflection.MethodBase clrTarget_get_NodeClassName111 = null;
        /// <summary>
        /// Both constructors pass their arguments straight to the matching NodeBase constructor.
        /// The instance stays null until InitializeProxy is called.
        /// </summary>
        public NodeBase_ProxyBinding(global::GarreDex.Nodes.NodeTree nodeTree, System.Guid nodeInstanceGuid)
:base(nodeTree, nodeInstanceGuid){}

        public NodeBase_ProxyBinding(global::GarreDex.Nodes.NodeTree nodeTree, System.Guid nodeInstanceGuid, GarreDex.Nodes.FileIO.NodeFileEntry nodeFileEntry, System.Collections.Generic.List<global::GarreDex.Nodes.NodeFactory.VarType> inputTypes, System.Collections.Generic.List<global::GarreDex.Nodes.NodeFactory.VarType> outputTypes, global::GarreDex.Nodes.NodeBase.VarMode varMode)
:base(nodeTree, nodeInstanceGuid, nodeFileEntry, inputTypes, outputTypes, varMode){}

        public dotnow.CLRInstance Instance{
            get { return instance; }
        } 

        public override System.Guid NodeClassGuid{
            get{
                // Looked up by the accessor name get_NodeClassGuid. If the script type has no such
                // accessor, default(Guid) is returned on each call.
                if (clrTarget_get_NodeClassGuid101 == null)
                    clrTarget_get_NodeClassGuid101 = ((Type)instance.Type).GetMethod("get_NodeClassGuid");
                
                if (clrTarget_get_NodeClassGuid101 == null)
                    return default(global::System.Guid);

                // Invoked with an empty argument array, and the boxed result is unboxed to Guid.
                return (global::System.Guid)clrTarget_get_NodeClassGuid101.Invoke(instance, new object[0]);
            }
        }

        public override System.String NodeClassName{
            get{
                // Same lookup as NodeClassGuid, but a script type without get_NodeClassName yields
                // null.
                if (clrTarget_get_NodeClassName111 == null)
                    clrTarget_get_NodeClassName111 = ((Type)instance.Type).GetMethod("get_NodeClassName");
                
                if (clrTarget_get_NodeClassName111 == null)
                    return null;

                return (global::System.String)clrTarget_get_NodeClassName111.Invoke(instance, new object[0]);
            }
        }

        /// <summary>
        /// Must be called before the overrides forward anything, because it sets the instance whose
        /// Type is searched and on which the script methods are invoked.
        /// </summary>
        public void InitializeProxy(dotnow.AppDomain domain, CLRInstance instance){
            this.appDomain = domain;
            this.instance = instance;
        }
        
        override protected void MakeIO(global::GarreDex.Nodes.FileIO.NodeFileEntry nodeFileEntry){
            // Calls that arrive while no instance is bound do nothing, neither the script's nor
            // the base MakeIO.
            if (instance == null) return;

            if (clrTarget_MakeIO01 == null)
                clrTarget_MakeIO01 = ((Type)instance.Type).GetMethod("MakeIO");
            
            // avoid call on base class
            if (clrTarget_MakeIO01 == null || m_MakeIOIsCallFromInstance)
                return;

            // Set before invoking, so that if the script's MakeIO leads back here, the check above
            // returns instead of invoking again. Unlike the other overrides, MakeIO never falls
            // back to the base version.
            m_MakeIOIsCallFromInstance = true;
            try
            {
                clrTarget_MakeIO01.Invoke(instance, new object[]{nodeFileEntry});
            } finally {
                // Cleared in finally, so that after an exception from the script the next MakeIO
                // still reaches the script.
                m_MakeIOIsCallFromInstance = false;
            }
        }

        public override Boolean Validate(){
            if (clrTarget_Validate11 == null)
                clrTarget_Validate11 = ((Type)instance.Type).GetMethod("Validate");
            
            // avoid call on base class
            if (clrTarget_Validate11 == null || m_ValidateIsCallFromInstance) {
                // Example: the proxy's Validate sets the flag and invokes the script. If that
                // script code calls Validate on this proxy, the flag is true, so NodeBase.Validate
                // answers and the flag is reset here. The outer finally then clears it again.
                m_ValidateIsCallFromInstance = false;
                return base.Validate();
            }

            m_ValidateIsCallFromInstance = true;
            try
            {
                // The boxed result is cast to Boolean, so the script method has to return a bool.
                return (global::System.Boolean)clrTarget_Validate11.Invoke(instance, new object[0]);
            } finally {
                m_ValidateIsCallFromInstance = false;
            }
        }
        
        override public void DestroyNode(){
            // With no bound instance, DestroyNode returns without running the NodeBase cleanup
            // either.
            if (instance == null) return;

            if (clrTarget_DestroyNode21 == null)
                clrTarget_DestroyNode21 = ((Type)instance.Type).GetMethod("DestroyNode");
            
            // avoid call on base class
            if (clrTarget_DestroyNode21 == null || m_DestroyNodeIsCallFromInstance){
                // Reached when the script type has no DestroyNode or a script DestroyNode is
                // already running. In both cases the NodeBase version does the work.
                m_DestroyNodeIsCallFromInstance = false;
                base.DestroyNode();
                return;
            }

            m_DestroyNodeIsCallFromInstance = true;
            try
            {
                // The script's DestroyNode replaces the base one. Base cleanup runs only if that
                // script code calls DestroyNode on this proxy.
                clrTarget_DestroyNode21.Invoke(instance, new object[0]);
            } finally {
                m_DestroyNodeIsCallFromInstance = false;
            }
        }
        
        override public void SetExtraData(System.String extraData){
            // extraData is passed unchanged as the only argument. With no instance bound, it is
            // dropped.
            if (instance == null) return;

            if (clrTarget_SetExtraData31 == null)
                clrTarget_SetExtraData31 = ((Type)instance.Type).GetMethod("SetExtraData");
            
            // avoid call on base class
            if (clrTarget_SetExtraData31 == null || m_SetExtraDataIsCallFromInstance){
                // Same fallback as DestroyNode: base.SetExtraData receives the string when the
                // script has no override or is already handling this call.
                m_SetExtraDataIsCallFromInstance = false;
                base.SetExtraData(extraData);
                return;
            }

            m_SetExtraDataIsCallFromInstance = true;
            try
            {
                clrTarget_SetExtraData31.Invoke(instance, new object[]{extraData});
            } finally {
                m_SetExtraDataIsCallFromInstance = false;
            }
        }
        
        override public void SetExtraDataAfterCompileIO(System.String extraData){
            if (instance == null) return;

            // Uses its own cached method and flag, separate from SetExtraData's, so a script call
            // of one does not make the other fall back to the base version.
            if (clrTarget_SetExtraDataAfterCompileIO41 == null)
                clrTarget_SetExtraDataAfterCompileIO41 = ((Type)instance.Type).GetMethod("SetExtraDataAfterCompileIO");
            
            // avoid call on base class
            if (clrTarget_SetExtraDataAfterCompileIO41 == null || m_SetExtraDataAfterCompileIOIsCallFromInstance){
                m_SetExtraDataAfterCompileIOIsCallFromInstance = false;
                base.SetExtraDataAfterCompileIO(extraData);
                return;
            }

            m_SetExtraDataAfterCompileIOIsCallFromInstance = true;
            try
            {
                clrTarget_SetExtraDataAfterCompileIO41.Invoke(instance, new object[]{extraData});
            } finally {
                m_SetExtraDataAfterCompileIOIsCallFromInstance = false;
            }
        }
    }
}
