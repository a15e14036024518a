/*
 * Numeric ids that the plugin matches against GesVar.idVar: IDPars for board parameters, IDVars
 * for live variables, and DInputValue for single-bit digital input flags.
 */
using System;

namespace ALDATEC
{
    internal enum IDPars
    {
        SpecialSet = 0,
        MinSpeed = 1,
        MaxSpeed = 2,
        PolarCouples = 5,
        MaxCurrentUser = 7,
        Resistance = 8,
        Inductance = 9,
        B_EMF = 10,
        KpCurrent = 11,
        KiCurrent = 12,
        MaxCurrentTech=15,
        InputType = 30,
        Address = 40,
        DefaultSet = 41,
        Reverse = 42,
        LimitMinSpeed = 45,
        LimitMaxSpeed = 46,
        MinutesRun = 47,
        HoursRun = 48,
        CutOffFrequency = 65,
        SpeedReference = 66,
        Password = 67,
        LoggingSources = 69,
        LoggingCauses = 70
    }

    /// <summary>
    /// Members without a value count on from the previous one, so Model is 1, Q_Current 6, Status
    /// 18 and Inductance 23; 4 is not used.
    /// </summary>
    internal enum IDVars
    {
        Version = 0,
        Model, 
        TargetRPM,
        CurrentRPM,
        D_Current = 5,
        Q_Current,
        D_Voltage,
        Q_Voltage,
        VBus,
        Error1,
        Derating,
        Current,
        Voltage,
        AnalogInput,
        TemperatureIGBT,
        TemperatureMotor,
        Error2,
        Status,
        DigitalInput = 27,
        Resistance = 22,
        Inductance,
        Ld_Lq = 29,
        Power = 30
    }

    /// <summary>
    /// Each member is a distinct bit, so several can be set in one value.
    /// </summary>
    internal enum DInputValue
    {
        LedStart = 0x0001,
        LedReverse = 0x0002
    }
}
