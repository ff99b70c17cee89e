/*
 * Class attribute, repeatable and inherited by subclasses, that carries binding settings for the
 * strange injector: an optional default interface type, a binding scope and an optional name, plus
 * an IsSingleton flag that defaults to true and that no constructor sets.
 */
using System;
using strange.extensions.injector.api;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class Implements : Attribute
{
  public bool IsSingleton { get; set; } = true;

  public Implements()
  {
  }

  public Implements(InjectionBindingScope scope) => this.Scope = scope;

  public Implements(Type t, InjectionBindingScope scope = InjectionBindingScope.SINGLE_CONTEXT)
  {
    this.DefaultInterface = t;
    this.Scope = scope;
  }

  public Implements(InjectionBindingScope scope, object name)
  {
    this.Scope = scope;
    this.Name = name;
  }

  public Implements(Type t, InjectionBindingScope scope, object name)
  {
    this.DefaultInterface = t;
    this.Name = name;
    this.Scope = scope;
  }

  public object Name { get; set; }

  public Type DefaultInterface { get; set; }

  public InjectionBindingScope Scope { get; set; }
}
