/*
 * Base for a zone's info source. Refresh rebuilds an UnlockedZone template from the subclass's
 * GetStatusIcons and sets CurrentTemplate, whose setter raises TemplateChanged for listeners. The
 * name is ZoneNameKey localized, and that key is empty unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using UnityEngine;
using strange.extensions.context.api;

namespace GalraLio.MyGym.View.UI.GlobalView {
    
    public abstract class ZoneInfoProvider {
        
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        
        private string zoneNameKey = string.Empty;
        protected virtual string ZoneNameKey => zoneNameKey;
        
        public virtual string Name => Loc.Get(ZoneNameKey);

        public virtual bool NeedShortSign => false;

        private ZoneSignTemplate template = new UnlockedZone();

        /// <summary>
        /// Starts with an empty delegate, so Invoke needs no null check when there are no
        /// subscribers.
        /// </summary>
        public event Action TemplateChanged = delegate { };
        public ZoneSignTemplate CurrentTemplate {
            get => template;
            protected set {
                template = value;
                TemplateChanged.Invoke();
            }
        } 

        public virtual bool ShouldMoveCameraManually => true;

        protected void ShowStatusIcons() {
            var template = new UnlockedZone();
            // Icons are grouped by sprite and the groups ordered by size, so the most repeated
            // sprite comes first: sprites A, B, B give B, B, A. Groups with the same count keep
            // their first-appearance order, because OrderByDescending is stable.
            var statusIcons = GetStatusIcons().Select(sprite => new ZoneInfoStatusIcon(sprite))
                                        .GroupBy(icon => icon.Sprite)
                                        .OrderByDescending(icons => icons.Count())
                                        .SelectMany(icons => icons);
            template.InfoIcons.AddRange(statusIcons);
            CurrentTemplate = template;
        }

        protected virtual IEnumerable<Sprite> GetStatusIcons() {
            yield break;
        }
        
        public virtual void Refresh() {
            ShowStatusIcons();
        }

        public virtual void OnSignClicked() { }
    }
}
