/*
 * Serializable data for one credits block: a localized header and two lists of localized lines.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CreditsSection
{
    public LocalizationText header;
    public List<LocalizationText> topSection = new List<LocalizationText>();
    public List<LocalizationText> bottomSection = new List<LocalizationText>();
}
