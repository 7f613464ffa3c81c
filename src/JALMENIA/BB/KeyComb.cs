/*
 * Enumerates eight named key combinations: two for each of the three attack groups, plus two
 * specials.
 */
namespace JALMENIA.BB
{
    public enum KeyComb
	{
		g_attack_1,
		g_attack_2,
		c_attack_1,
		c_attack_2,
		a_attack_1,
		a_ttack_2,
		special_1,
		special_2
	}
}
