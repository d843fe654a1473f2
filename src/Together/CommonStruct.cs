/*
 * Declares a duration enum whose members are single bits from 1 to 256, and a paying-user tier
 * enum.
 */
using UnityEngine;

public enum NOTE_DURATION_TYPE
{
	O = 1 << 0,
	N = 1 << 1,
	M = 1 << 2,
	L = 1 << 3,
	K = 1 << 4,
	J = 1 << 5,
	I = 1 << 6,
	H = 1 << 7,
	G = 1 << 8,
}

namespace Together{
	public enum TGPayingUser {
		TGNonPayingUser,
		TGSmallPaymentUser,
		TGMediumPaymentUser,
		TGLargePaymentUser
	}
}
