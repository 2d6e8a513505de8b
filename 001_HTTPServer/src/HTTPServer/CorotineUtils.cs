/*
 * Drives a wrapped coroutine step by step: WWW and SMYieldInstruction values are waited on by
 * polling each frame, while Unity yield instructions and other values are passed through.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace HTTPServer {
	public class CorotineUtils {

		// To not stop Coroutine on scene transition
		public class SMEnumerator {
			public static IEnumerator Create(IEnumerator en) {
				// Current is read before the first MoveNext, so started keeps that initial value
				// from being yielded in the last branch.
				bool started = false;
				while (true) {
					if (en.Current is YieldInstruction) {
						yield return en.Current;
					} else if (en.Current is WWW) {
						WWW www = en.Current as WWW;
						while (!www.isDone) {
							yield return 0;
						}
					} else if(en.Current is SMYieldInstruction) {
						SMYieldInstruction yieldInstr = en.Current as SMYieldInstruction;
						while (!yieldInstr.IsDone) {
							yield return 0;
						}
					} else if (started) {
						yield return en.Current;
					}
					started = true;
					if (!en.MoveNext()) {
						yield break;
					}
				}
			}
		}
	}
}
