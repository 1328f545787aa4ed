/*
 * Declares the contract of a body-pattern service. It exposes a list of category strings, a list
 * of BodyPatternInfo marks, a highlighted ScreenBodyPattern, a BaseState and a running flag. Some
 * of these are paired with events: BodyMarks with BodyPatternsChanged, State with StateChanged,
 * and the highlight and CanHighlightBodyPattern each with their own event. The List<FileInfo>
 * returned by LoadBodyPatternImageFilesFromDirectory fits the IList<FileInfo> that
 * MergeBodyPatternInfos takes along with a category name.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Collections.Generic;

using Alsaren.Models.Base;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;

namespace Alsaren.Modules.BodyPatternModule
{
    public interface IBodyPatternService
    {
        bool ShowCursor { get; set; }

        bool CanHighlightBodyPattern { get; }

        ScreenBodyPattern HighlightedBodyPattern { get; set; }

        IReadableList<string> Categories { get; }

        IReadableList<BodyPatternInfo> BodyMarks { get; }

        BaseState State { get; }

        bool IsRunning { get; set; }

        event EventHandler<CollectionChangedArgs<BodyPatternInfo>> BodyPatternsChanged;

        event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

        event EventHandler HighlightedBodyPatternChanged;

        event EventHandler CanHighlightBodyPatternChanged;

        void SetActiveImageBodyPattern(BodyPatternInfo bodyPattern);

        void Pause();

        void Resume();

        void EnterImportView(string targetCategory);

        ImageSource GetBodyPatternImage(string bodyPatternName);

        bool Rotate(double value);

        void MoveMark(double xOffset, double yOffset);

        List<FileInfo> LoadBodyPatternImageFilesFromDirectory(DirectoryInfo sourcePath);

        void MergeBodyPatternInfos(string category, IList<FileInfo> bodyPatterns);
    }
}
