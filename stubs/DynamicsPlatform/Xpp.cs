// Stand-in for the ERP server's runtime (Microsoft.Dynamics.Ax.Xpp), which only the host server
// provides: the enum attributes, the enum symbol lookup, and the form and form-control event managers
// with Raise, the host's part of firing a subscribed event.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Dynamics.Ax.Xpp
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumValueAttribute : Attribute
    {
        public EnumValueAttribute(string _symbol)
        {
            Symbol = _symbol;
        }

        public string Symbol { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExportedValuesAttribute : Attribute
    {
    }

    public static class PredefinedFunctions
    {
        /// <summary>
        /// Returns the value of the member of the loaded application enum that carries the symbol in its
        /// EnumValueAttribute; throws where no member does.
        /// </summary>
        public static int EnumSymbol2EnumValue(string _enumName, string _symbol)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type enumType = assembly.GetType("Dynamics.AX.Application." + _enumName);
                if (enumType == null || !enumType.IsEnum)
                {
                    continue;
                }
                foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.GetCustomAttribute<EnumValueAttribute>()?.Symbol == _symbol)
                    {
                        return Convert.ToInt32(field.GetValue(null));
                    }
                }
            }
            throw new ArgumentException($"The enum {_enumName} has no value {_symbol}.");
        }
    }

    public enum FormEventType
    {
        Initializing
    }

    public enum FormControlEventType
    {
        PageActivated
    }

    public class xFormRun
    {
        private readonly string formName;

        public xFormRun(string _formName)
        {
            formName = _formName;
        }

        public string name()
        {
            return formName;
        }
    }

    public class FormControl
    {
        private readonly string controlName;

        public FormControl(string _controlName)
        {
            controlName = _controlName;
        }

        public string name()
        {
            return controlName;
        }
    }

    public class FormEventArgs : EventArgs
    {
    }

    public class FormControlEventArgs : EventArgs
    {
    }

    public delegate void FormEventHandler(xFormRun sender, FormEventArgs e);

    public delegate void FormControlEventHandler(FormControl sender, FormControlEventArgs e);

    public static class FormEventManager
    {
        private static readonly Dictionary<string, FormEventHandler> handlers = new Dictionary<string, FormEventHandler>();

        public static void Subscribe(string _formName, FormEventType _eventType, FormEventHandler _handler)
        {
            string key = $"{_formName}/{_eventType}";
            handlers.TryGetValue(key, out FormEventHandler subscribed);
            handlers[key] = subscribed + _handler;
        }

        /// <summary>
        /// The host's part: runs the handlers subscribed to this event of the form of this name.
        /// </summary>
        public static void Raise(string _formName, FormEventType _eventType)
        {
            if (handlers.TryGetValue($"{_formName}/{_eventType}", out FormEventHandler subscribed))
            {
                subscribed(new xFormRun(_formName), new FormEventArgs());
            }
        }
    }

    public static class FormControlEventManager
    {
        private static readonly Dictionary<string, FormControlEventHandler> handlers = new Dictionary<string, FormControlEventHandler>();

        public static void Subscribe(string _formName, string _controlName, FormControlEventType _eventType, FormControlEventHandler _handler)
        {
            string key = $"{_formName}/{_controlName}/{_eventType}";
            handlers.TryGetValue(key, out FormControlEventHandler subscribed);
            handlers[key] = subscribed + _handler;
        }

        /// <summary>
        /// The host's part: runs the handlers subscribed to this event of the control of this name on
        /// the form of this name.
        /// </summary>
        public static void Raise(string _formName, string _controlName, FormControlEventType _eventType)
        {
            if (handlers.TryGetValue($"{_formName}/{_controlName}/{_eventType}", out FormControlEventHandler subscribed))
            {
                subscribed(new FormControl(_controlName), new FormControlEventArgs());
            }
        }
    }
}
