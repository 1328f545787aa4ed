/*
 * Declares measurement settings: display flags, result digits, a snap threshold, units, an EFW
 * table name and unit, parameters and an OB worksheet sequence. Among the properties, only
 * DefaultStatistic is settable. Per-exam BSA, PSA and PPSA coefficient are read as floats, but
 * only PSA and the coefficient have setters. GetCurrentPatientBirthday returns a nullable
 * DateTime, so callers must handle null. SettingChanged carries a string.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.MeasureModule
{
    public interface IMeasurementSettings
    {
        int ResultDigits { get; }

        double AutoSnapThreshold { get; }

        bool ShowGA { get; }

        bool ShowEDD { get; }

        bool ShowPercentile { get; }

        bool AutoEFWCalculator { get; }

        bool AddOneWeekForEDD { get; }

        bool ShowBriefAnnotation { get; }

        string EFWTable { get; }

        Unit GAUnit { get; }

        INamedList<ParameterBase> Parameters { get; }

        Unit LengthTypeUnit { get; }

        Unit HighFrequencyProbeLengthUnit { get; }

        StatisticEnum DefaultStatistic { get; set; }

        string EFWUnit { get; }

        List<string> WorksheetOBSequence { get; }

        event EventHandler<NotifyEventArgs<string>> SettingChanged;

        float GetCurrentExamBSA();

        float GetCurrentExamPSA();

        float GetCurrentExamPPSACoefficient();

        void SetPSA(float psa);

        void SetPPSACoefficient(float ppsaCoefficient);

        DateTime? GetCurrentPatientBirthday();
    }
}
