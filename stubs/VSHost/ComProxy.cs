// Stand-in for Visual Studio: hands the host's plain model objects to the add-in as COM objects.
// Like QueryInterface, a cast answers by the interface's simple name against the names the model
// serves, and each call is dispatched by member name to the model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VSHost
{
    public interface IComObject
    {
    }

    public class ComProxy : RealProxy, IRemotingTypeInfo
    {
        static readonly ConditionalWeakTable<object, object> _Proxies = new ConditionalWeakTable<object, object>();
        readonly HashSet<string> _Names;

        /// <summary>
        /// The proxy's type is the interface the object was first handed out as, which reflection's
        /// binder matches against parameter types.
        /// </summary>
        ComProxy(object model, Type type)
            : base(type)
        {
            Model = model;
            var names = model.GetType().GetProperty("ComNames");
            _Names = new HashSet<string>(names == null ? new string[0] : (string[])names.GetValue(model));
        }

        public object Model { get; private set; }

        public string TypeName { get; set; }

        /// <summary>
        /// One proxy per model object, so identity comparisons by the add-in hold.
        /// </summary>
        public static object Wrap(object model, Type declared = null)
        {
            if (model == null || !IsModel(model))
                return model;
            object proxy;
            lock (_Proxies)
            {
                if (!_Proxies.TryGetValue(model, out proxy))
                {
                    proxy = new ComProxy(model, declared != null && declared.IsInterface ? declared : typeof(IComObject)).GetTransparentProxy();
                    _Proxies.Add(model, proxy);
                }
            }
            if (declared != null && declared.IsInterface)
                ((ComProxy)RemotingServices.GetRealProxy(proxy)).Serve(declared);
            return proxy;
        }

        public static object Unwrap(object value)
        {
            return value != null && RemotingServices.IsTransparentProxy(value) ? ((ComProxy)RemotingServices.GetRealProxy(value)).Model : value;
        }

        static bool IsModel(object value)
        {
            return value.GetType().Assembly == typeof(ComProxy).Assembly && !(value is IEnumerator) && !(value is Delegate);
        }

        void Serve(Type type)
        {
            lock (_Names)
            {
                _Names.Add(type.Name);
                foreach (var inherited in type.GetInterfaces())
                    _Names.Add(inherited.Name);
            }
        }

        public bool CanCastTo(Type fromType, object o)
        {
            if (!fromType.IsInterface)
                return fromType.IsInstanceOfType(Model);
            lock (_Names)
            {
                // Only the simple name is compared, so two interfaces with the same name in
                // different namespaces are not told apart. QueryInterface goes by the interface's
                // GUID instead.
                if (!_Names.Contains(fromType.Name))
                    return false;
            }
            Serve(fromType);
            return true;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            try
            {
                if (method.DeclaringType == typeof(object))
                {
                    var self = method.Name == "Equals" ? (object)(Unwrap(call.Args[0]) == Model) : method.Invoke(Model, call.Args);
                    return new ReturnMessage(self, null, 0, call.LogicalCallContext, call);
                }
                var args = call.Args.Select(Unwrap).ToArray();
                // The model's method is chosen by name and argument count alone, and the first
                // match wins. The DispIds declared on the interfaces play no part in this choice,
                // and overloads with the same number of parameters are not told apart.
                var target = Model.GetType().GetMethods().FirstOrDefault(m => m.Name == method.Name && m.GetParameters().Length == args.Length);
                if (target == null)
                    throw new NotImplementedException(Model.GetType().Name + "." + method.Name);
                var parameters = target.GetParameters();
                for (int i = 0; i < args.Length; i++)
                    args[i] = ToType(args[i], parameters[i].ParameterType);
                object result;
                try
                {
                    result = target.Invoke(Model, args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
                var declared = method.GetParameters();
                for (int i = 0; i < args.Length; i++)
                    args[i] = declared[i].ParameterType.IsByRef ? Wrap(args[i], declared[i].ParameterType.GetElementType()) : call.Args[i];
                return new ReturnMessage(ToResult(result, method.ReturnType), args, args.Length, call.LogicalCallContext, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }

        static object ToType(object value, Type type)
        {
            if (type.IsByRef)
                type = type.GetElementType();
            if (value == Type.Missing)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return value is IConvertible ? Convert.ChangeType(value, type) : value;
        }

        static object ToResult(object value, Type type)
        {
            if (value is IEnumerator)
                return new ProxyEnumerator((IEnumerator)value);
            if (value != null && type.IsEnum && !type.IsInstanceOfType(value))
                return Enum.ToObject(type, value);
            if (value is IConvertible && type.IsPrimitive && !type.IsInstanceOfType(value))
                return Convert.ChangeType(value, type);
            return Wrap(value, type);
        }

        class ProxyEnumerator : IEnumerator
        {
            readonly IEnumerator _Inner;

            public ProxyEnumerator(IEnumerator inner)
            {
                _Inner = inner;
            }

            public object Current
            {
                get { return Wrap(_Inner.Current); }
            }

            public bool MoveNext()
            {
                return _Inner.MoveNext();
            }

            public void Reset()
            {
                _Inner.Reset();
            }
        }
    }
}
