/*
 * Three pointer phases (press, drag, release); DOWN is zero and the default.
 */
namespace UI.InfoPopups {
	public enum POINTER_STATE {
		DOWN,
		DRAG,
		UP
	}
}
