namespace rentaLix.Model
{
    /// <summary>
    /// Members start at 1, so default(AppNames) is 0 and matches no named member.
    /// </summary>
    public enum AppNames
    {
        //tipo app
        dorneTor = 1,
        BeeWatch = 2,
        DodgyGear = 3,
        RomaxCube = 4,
        ToolRegister = 5,
        ToolPolice = 6,
        Tracking = 7,
        Web = 8,
        WOT = 9,
        App112 = 10
    }

    /// <summary>
    /// default(EscalateMethod) is 0, which is none of these, not even None.
    /// </summary>
    public enum EscalateMethod
    {
        Auto = 1,
        Manual = 2,
        None = 3
    }

    /// <summary>
    /// No members have the numbers 10, 11 or 17. Casting those numbers gives an unnamed value.
    /// </summary>
    public enum SENSOR_TYPE
    {
        HEARTBEAT = 0,
        PIR = 1,
        SHOCK = 2,
        TEMPERATURE = 3,
        LOWBATTERY = 4,
        FORCED = 5, //v1.2
        SWITCHON = 6, //v1.2
        SWITCHOFF = 7,//v1.2
        BLUETOOTH = 8,//v1.3.3
        BATCH = 9, //v1.3.3

        LowBatterry_30 = 12, //v1.3.3 bassa batteria da iridium
        LowBatterry_10 = 13, //v1.3.3 bassa batteria da iridium
        PowerSource = 14,//v1.3.5 power class
        PowerOn = 15, //v1.3.5 power class
        CameraLow = 16,//v1.3.5 Camera low voltage
        
        
        Lora = 18,

    }
}
