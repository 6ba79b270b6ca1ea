/*
 * Selects which of two transliteration rule sets, Gost or ISO, applies.
 */
namespace Transliteration
{
    //Правила транслитерации:
    //http://ru.wikipedia.org/wiki/ГОСТ_7.79-2000
    public enum TransliterationType
    {
        Gost,
        ISO
    }
}
