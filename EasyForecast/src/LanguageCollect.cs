namespace EasyForecast
{
    /// <summary>
    /// Коды языков из Language.allLang ("is" - как is_)
    /// </summary>
    public enum LanguageCollect
    {
        /// <summary>
        /// Same codes as Language.allLang; is_ stands for "is", which is a C# keyword.
        /// </summary>
        az, sq, am, en, ar, hy, af, eu, ba, be, bn, bg, bs, cy, hu, vi, ht, gl, nl, mrj, el, ka,
        gu, da, he, yi, id, ga, it, is_, es, kk, kn, ca, ky, zh, ko, xh, la, lv, lt, lb, mg, ms,
        ml, mt, mk, mi, mr, mhr, mn, de, ne, no, pa, pap, fa, pl, pt, ro, ru, ceb, sr, si, sk, sl,
        sw, su, tg, th, tl, ta, tt, te, tr, udm, uz, uk, ur, fi, fr, hi, hr, cs, sv, gd, et, eo,
        jv, ja
    }
}
