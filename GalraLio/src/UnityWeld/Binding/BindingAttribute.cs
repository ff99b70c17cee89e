/*
 * Marks bindable members for UnityWeld. MeansImplicitUse stops JetBrains analysis from flagging
 * them as unused, and subclasses do not inherit the mark.
 */
using System;
using JetBrains.Annotations;

namespace UnityWeld.Binding
{
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Event, Inherited = false)]
   [MeansImplicitUse]
   public class BindingAttribute : Attribute {}
}
