using System;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core.Publishing;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// A publishing target plugin: it supplies the dialogs to create or edit a target, and the
    /// process that publishes to it.
    /// </summary>
    public interface IPublishing
    {
        string PluginName { get; }
        Texture2D Icon { get; }
        bool IconIsColored { get; }
        
        /// <summary>
        /// The PublishingTarget type this plugin creates/edits/publishes to.
        /// Used to specify which target type should be enabled in the ExportDialog.
        /// </summary>
        Type PublishingTargetType { get; }
        /// <summary>
        /// Opens the dialog that creates a target of PublishingTargetType.
        /// </summary>
        void OpenCreatePublishingTarget();
        
        void OpenEditPublishingTarget(PublishingTarget publishingTarget);
        
        /// <summary>
        /// The returned process publishes this export to the given target.
        /// </summary>
        Process CreatePublishProcess(Export export, PublishingTarget publishingTarget);
    }
}
