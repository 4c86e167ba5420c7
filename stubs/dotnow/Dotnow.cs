// Stand-in for dotnow (the script runtime): not dotnow's code, only the members this project calls. Script assemblies run as real .NET code through System.Reflection.
using System;
using System.Globalization;
using System.Reflection;

namespace dotnow
{
    /// <summary>
    /// Loads script assemblies and creates instances of their types.
    /// </summary>
    public class AppDomain
    {
        public Assembly LoadAssembly(byte[] assemblyBytes)
        {
            return Assembly.Load(assemblyBytes);
        }

        public CLRInstance CreateInstance(Type type, object[] args)
        {
            return new CLRInstance(type, Activator.CreateInstance(type.UnderlyingSystemType, args));
        }
    }

    /// <summary>
    /// A script object together with its script type.
    /// </summary>
    public class CLRInstance
    {
        private readonly object m_Value;

        public CLRInstance(Type type, object value)
        {
            Type = new CLRType(type.UnderlyingSystemType);
            m_Value = value;
        }

        public CLRType Type { get; }

        public object Unwrap()
        {
            return m_Value;
        }
    }

    /// <summary>
    /// A script type whose methods take a CLRInstance as their target.
    /// </summary>
    public class CLRType : TypeDelegator
    {
        public CLRType(Type type) : base(type)
        {
        }

        protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
        {
            MethodInfo method = base.GetMethodImpl(name, bindingAttr, binder, callConvention, types, modifiers);
            return method == null ? null : new CLRMethod(method);
        }
    }

    /// <summary>
    /// A script method; Invoke unwraps a CLRInstance target before calling it.
    /// </summary>
    public class CLRMethod : MethodInfo
    {
        private readonly MethodInfo m_Method;

        public CLRMethod(MethodInfo method)
        {
            m_Method = method;
        }

        public override object Invoke(object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, CultureInfo culture)
        {
            return m_Method.Invoke(obj is CLRInstance instance ? instance.Unwrap() : obj, invokeAttr, binder, parameters, culture);
        }

        public override string Name => m_Method.Name;
        public override Type DeclaringType => m_Method.DeclaringType;
        public override Type ReflectedType => m_Method.ReflectedType;
        public override Type ReturnType => m_Method.ReturnType;
        public override MethodAttributes Attributes => m_Method.Attributes;
        public override RuntimeMethodHandle MethodHandle => m_Method.MethodHandle;
        public override ICustomAttributeProvider ReturnTypeCustomAttributes => m_Method.ReturnTypeCustomAttributes;
        public override MethodInfo GetBaseDefinition() => m_Method.GetBaseDefinition();
        public override MethodImplAttributes GetMethodImplementationFlags() => m_Method.GetMethodImplementationFlags();
        public override ParameterInfo[] GetParameters() => m_Method.GetParameters();
        public override object[] GetCustomAttributes(bool inherit) => m_Method.GetCustomAttributes(inherit);
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => m_Method.GetCustomAttributes(attributeType, inherit);
        public override bool IsDefined(Type attributeType, bool inherit) => m_Method.IsDefined(attributeType, inherit);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class GeneratedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CLRProxyBindingAttribute : Attribute
    {
        public CLRProxyBindingAttribute(Type baseType)
        {
            BaseType = baseType;
        }

        public Type BaseType { get; }
    }
}

namespace dotnow.Interop
{
    /// <summary>
    /// A host object that stands for a script instance deriving from a host type.
    /// </summary>
    public interface ICLRProxy
    {
        CLRInstance Instance { get; }

        void InitializeProxy(AppDomain domain, CLRInstance instance);
    }
}
