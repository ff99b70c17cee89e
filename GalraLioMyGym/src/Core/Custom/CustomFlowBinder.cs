/*
 * Builds a startup flow for the strange command binder out of modules, each keyed by a generated
 * identifier and tied to a signal type that TypeFactory.CreateType makes from genericType. Callers
 * chain Generic, Emitter and optionally After, then Bind followed by To and Wait for each module,
 * and finally Resolve. Bind reads genericType at the moment it is called, so a later Generic call
 * does not change modules that are already bound. Resolve binds the emitter signal to one start
 * command per module and each module signal to its own commands plus a release command.
 * CustomFlowCommand later reads the register and Modules to decide when modules start.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using GalraLio.MyGym.Utils;

namespace GalraLio.MyGym.Core.Custom
{
    public class CustomFlowBinder
    {
        [Inject]
        public ICommandBinder commandBinder { get; set; }

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        private Type emitterType;
        private Type releaseType;

        private Dictionary<string, FlowModule> modules = new Dictionary<string, FlowModule>();
        private Dictionary<string, FlowModule> register = new Dictionary<string, FlowModule>();
        private FlowModule _currentModule;

        private static int UniqueDynamicIndex;
        private string currentIndex;

        public Type releaseEmitterType;
        private Type genericType;

        public CustomFlowBinder()
        {
            // A static counter gives each binder a distinct prefix: the first binder uses "0", the
            // second "1", so identifiers and generated type names from separate binders do not
            // collide.
            currentIndex = (UniqueDynamicIndex ++).ToString();
        }

        public CustomFlowBinder Emitter<TSignal>()
        {
            emitterType = typeof(TSignal);
            return this;
        }

        public CustomFlowBinder After<TSignal>()
        {
            releaseType = typeof(TSignal);
            return this;
        }

        public CustomFlowBinder Bind(ID flowId, string identifier = "")
        {
            // With no identifier the current module count is used, so the third unnamed Bind on
            // binder 0 produces "Binder0_2".
            if (string.IsNullOrEmpty(identifier)) identifier = modules.Count.ToString();
            identifier = "Binder" + currentIndex + "_" + identifier;
            // An identifier that is already bound selects that module again instead of adding it a
            // second time, which keeps the register keys unique for Add.
            if (!modules.TryGetValue(identifier, out _currentModule))
            {
                _currentModule = new FlowModule(identifier, TypeFactory.CreateType(identifier, genericType, "Module"), flowId);
                // Both keys map to the same module, so GetModule finds it from either the start
                // string or the release string.
                register.Add(_currentModule.StartKey, _currentModule);
                register.Add(_currentModule.ReleaseKey, _currentModule);
                modules.Add(identifier, _currentModule);
            }

            return this;
        }

        public CustomFlowBinder To<TCommand>() where TCommand : ICommand
        {
            // To and Wait work on the module picked by the last Bind, so they throw until Bind has
            // been called.
            if (_currentModule == null) throw new ConfigurationException(string.Format("Please create the flow. Need use {0}.Bind() ", this));
            _currentModule.To<TCommand>();
            return this;
        }

        public CustomFlowBinder Resolve()
        {
            var processorType = typeof(DynamicTransportCommand);
            // Each module's own signal is bound first, to its commands and its release command.
            foreach (var entry in modules)
                entry.Value.Join(processorType, commandBinder);

            // Each start command type is created from DynamicTransportCommand under the module's
            // StartKey name, the same string the register maps back to that module.
            ICommandBinding binder = commandBinder.Bind(emitterType);
            foreach (var entry in modules)
                binder.To(TypeFactory.CreateType(entry.Value.StartKey, processorType, "Module"));

            binder.InParallel();
            // Without After no release signal is bound, and releaseEmitterType stays null;
            // CustomFlowCommand checks for that before it dispatches.
            if (releaseType != null)
            {
                releaseEmitterType = TypeFactory.CreateType("InstallRelease" + currentIndex, genericType, "Module");
                commandBinder.Bind(releaseEmitterType)
                    .To(releaseType);
            }

            return this;
        }

        public CustomFlowBinder Generic<TType>()
        {
            genericType = typeof(TType);
            return this;
        }

        public FlowModule GetModule(string infoType)
        {
            FlowModule result;
            if (register.TryGetValue(infoType, out result))
                return result;

            return null;
        }

        public Dictionary<string, FlowModule> Modules => modules;

        public CustomFlowBinder Wait(ID mask)
        {
            if (_currentModule == null) 
                throw new ConfigurationException(string.Format("Please create the flow. Need use {0}.Bind() ", this));
            _currentModule.Guard(mask);
            return this;
        }
    }
}
