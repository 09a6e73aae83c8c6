namespace NewBL
{
    /// <summary>
    /// Result of GetPlanType, which maps numeric type codes into these values.
    /// </summary>
    public enum NewBL_PlanType
    {
        UNDEFINED,
        UNKNOWN,
        EXTERNAL,                  //  External (External beam therapy)
        EXTERNAL_ELECTRON,         //  External with electrons (External beam therapy)
        EXTERNAL_NEUTRON,          //  External with neutrons (External beam therapy)
        EXTERNAL_PROTON,           //  External with proton (External beam therapy)
        EXTERNAL_PHOTON,           //  Exernal with photons (External beam therapy)
        EXTERNAL_PHOTON_ELECTRON,  //  Exernal with photons and with electrons (External beam therapy)
        BRACHY,                    //  Brachy
        BRACHY_HDR,                //  Brachy High Dose Rate (Brachytherapy)
        BRACHY_LDR,                //  Brachy Low Dose Rate (Brachytherapy)
        BRACHY_MANUAL,             //  Brachy Manual (Brachytherapy)
        BRACHY_MDR,                //  Brachy Medium Dose Rate (Brachytherapy)
        BRACHY_PDR,                //  Brachy Pulsed Dose Rate (Brachytherapy)
    }
}
