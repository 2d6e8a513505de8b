/*
 * Decides which task a character plays, holding at most one queued task at a time. QueueTask
 * stores a candidate next task when it outranks the queued one or is allowed to replace it. On
 * each Tick, CanProcessQueue decides whether the current task may be left now. ProcessQueue then
 * either enters a transit task from the relation matrix, leaving the next task queued until the
 * transit ends, or switches straight to the next task and syncs its time when the blend asks for
 * that. When the current task changed, Tick takes the crossfade time from the matrix dampers,
 * starts the new task and notifies the locomotion.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class CharacterTaskDispatcher {
	public enum State {
		Running,
		Transit,
		Number
	}

	/// <summary>
	/// WaitZone means a transit relation exists but the current time is outside all of its zones;
	/// DontHave means there is no transit relation; Executed means a transit task was entered.
	/// </summary>
	public enum TransitResult {
		WaitZone,
		DontHave,
		Executed
	}

	private CharacterLocomotion m_locomotion = null;
	private MatrixRelation m_matrix = null;

	/// <summary>
	/// Stays Number until the first task starts, is Transit while a transit task plays, and is
	/// Running otherwise.
	/// </summary>
	private State m_state = State.Number;
	private CharacterTask m_prevTask = null;
	private CharacterTask m_curTask = null;
	private CharacterTask m_nextTask = null;
	private CharacterTaskTransit m_transitTask = null;

	/// <summary>
	/// Set by QueueTask together with the queued task. It lets that task cut into an unbreakable
	/// current task of equal or lower priority, and it protects the queued task from unforced
	/// replacement at equal priority.
	/// </summary>
	private bool m_forceNextTask = false;
	
	public CharacterTaskDispatcher(CharacterLocomotion locomotion) {
		m_locomotion = locomotion;
		m_matrix = CharacterLocomotionHelper.GetMatrixRelation(m_locomotion);
	}

	public void Init() {
	}

	public void DeInit() {
	}

    [Conditional("DEBUG_LOCOMOTION")]
    void Log(string msg)
    {
        if (GetLocomotion().GetCharacter().IsPlayer())
        {
        }
    }

    /// <summary>
    /// Maps the current task's normalized time into the queued task's timeline. It finds the sync
    /// points of the named stream around the current time, takes the fraction of the way between
    /// them, and applies that fraction between the points with the same IDs in the queued stream.
    /// Because frames are normalized, a segment that crosses the loop end is unwrapped by adding 1.
    /// </summary>
    private float CalcSynchronizeFrame(CharacterTask curTask, CharacterTask queuedTask, string syncName)
    {
        AnimMarkers curMarkers = curTask.GetDesc().GetMarkers();
        AnimMarkers queMarkers = queuedTask.GetDesc().GetMarkers();

        int curSyncID = curMarkers.GetSyncStreamIDByName(syncName);
        int queSyncID = queMarkers.GetSyncStreamIDByName(syncName);
        float curFrame = curTask.GetCurrentTime();

        AnimMarkers.SyncStream curStream = curMarkers.GetSyncStreams()[curSyncID];
        AnimMarkers.SyncStream queStream = queMarkers.GetSyncStreams()[queSyncID];

        int maxSyncPoints = curMarkers.GetNumSyncPointsInPhase(curSyncID);
        int curPrevID = curMarkers.GetPrevSyncPointGlobalID(curSyncID, curFrame);
        int curNextID = curMarkers.GetNextSyncPointGlobalID(curSyncID, curFrame);

        AnimMarkers.SyncPoint curPrev = curMarkers.GetSyncPoint(curSyncID, curPrevID);
        AnimMarkers.SyncPoint curNext = curMarkers.GetSyncPoint(curSyncID, curNextID);

        int start = curPrev.m_id;
        int end = curNext.m_id;
        // When the next point wrapped to ID 0 and the queued stream holds more points than one
        // phase of the current stream, the point with ID maxSyncPoints is used instead, so the
        // queued segment keeps going forward.
        if (end == 0 && queStream.m_points.Count > maxSyncPoints){
            end = maxSyncPoints;
        }
        AnimMarkers.SyncPoint queuePrev = queMarkers.GetSyncPoint(queSyncID, start);
        AnimMarkers.SyncPoint queueNext = queMarkers.GetSyncPoint(queSyncID, end);

        float p_prevFrame = curPrev.m_frame;
        float p_nextFrame = curNext.m_frame;

        if (p_nextFrame < p_prevFrame)
        {
            p_nextFrame++;
        }

        float s_prevFrame = queuePrev.m_frame;
        float s_nextFrame = queueNext.m_frame;

        if (s_nextFrame < s_prevFrame)
        {
            s_nextFrame++;
        }

        // A time that is already past the wrap is unwrapped too. For example, current points 0.9
        // and 0.1 become 0.9 and 1.1, time 0.05 becomes 1.05 and the fraction is 0.75; queued
        // points 0.4 and 0.6 then give 0.55.
        if (curFrame < p_prevFrame)
        {
            curFrame++;
        }

        float normalized = (curFrame - p_prevFrame) / (p_nextFrame - p_prevFrame);
        float newFrame = s_prevFrame + (s_nextFrame - s_prevFrame) * normalized;

        // Results past the loop end are wrapped back into 0..1.
        if (newFrame > 1.0f)
            newFrame--;

        return newFrame;
    }

    /// <summary>
    /// Returns true when there is no current task and false when nothing is queued. Otherwise it
    /// returns true when the current task has finished, or when the state-specific rules below
    /// allow the switch.
    /// </summary>
    private bool CanProcessQueue() {
		bool res = true;
		if(m_curTask != null) {
			res = false;
			if(m_nextTask != null) {
				if(m_curTask.IsFinished()) {
                    //if current task is finished - we start next task
					res = true;
				} else if(State.Transit == m_state) {
                    // A queued task other than the transit's target breaks the transition at once.
                    if (m_transitTask.GetToID() != m_nextTask.GetID())
                    {
                        // new task is another, so we should damp current transition - it was broken
                        res = true;
                    }
                    else
                    {
                        // The transit's own target is entered only once the transit has less time
                        // left than the damper; with a damper of 0.25 s, 0.2 s left allows it.
                        float damper = m_matrix.GetDamper(m_curTask.GetID(), m_nextTask.GetID());
                        float timeLeftInSeconds = m_curTask.GetTimeLeftInSeconds();
                        if (timeLeftInSeconds < damper)
                        {
                            //possibly wrong behavior, we should damp our current transition seamless
                            res = true;
                        }
                    }
				} else if(State.Running == m_state) {
					float damperToNext = 0.0f;
					// The lead time is either the transit's begin damper or the blend damper,
					// depending on how the matrix relates the two tasks.
					TaskRelation rel = m_matrix.GetRelation(m_curTask.GetID(), m_nextTask.GetID());
					if(rel.IsTransit()) {
						damperToNext = rel.GetTransitSet().m_damperBegin;
					} else {
						damperToNext = rel.GetBlend().m_damper;
					}

					if(m_curTask.GetTimeLeftInSeconds() < damperToNext) {
						res = true;
					}
					// Если у след. задачи выше приоритет и сама задача прерываемая (либо перешли на задачу с высоким приоритетом), то начинаем выполнять запрошенную задачу
					if(m_nextTask.GetPriority() >= m_curTask.GetPriority()) {
						if(m_curTask.GetCanBreak() || m_forceNextTask) {
							res = true;
						}
					}
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Uses the first entry of the transit set whose zone contains the current task's time. It
	/// positions the transit task and the next task at their configured points, finishes the
	/// current task and makes the transit task current. m_nextTask stays queued, so a later
	/// ProcessQueue in Transit state moves on to it.
	/// </summary>
	private TransitResult ExecuteTransitTask() {
		TransitResult res = TransitResult.DontHave;
		int from = m_curTask.GetID();
		int to = m_nextTask.GetID();
		if(m_matrix.GetRelation(from, to).IsTransit()) {
			TaskRelation.TransitSet ts = m_matrix.GetRelation(from, to).GetTransitSet();
			int count = ts.m_set.Count;
			for(int i = 0; i < count; i++) {
				TaskRelation.TransitCached tc = ts.m_set[i];
				if(m_curTask.CheckIfCanTransitFrom(tc.m_zone)) {
					m_transitTask = m_locomotion.GetTransitTasks()[tc.m_transitTaskID];
					
					// A start index of 0 is applied only when the list has entries, while a
					// positive index is used as given; the same rule applies to the next task's
					// from-transit point below.
					if((tc.m_transitStart == 0 && m_transitTask.GetStartPoints().Count != 0) || tc.m_transitStart > 0) {
						m_transitTask.SetCurrentTime(m_transitTask.GetStartPoints()[tc.m_transitStart]);//set TransitTask to start point
					}
					
					if((tc.m_point == 0 && m_nextTask.GetFromTransitPoints().Count != 0) || tc.m_point > 0) {
						m_nextTask.SetCurrentTime(m_nextTask.GetFromTransitPoints()[tc.m_point]);
					}

					if(!m_curTask.IsFinished()) {
						m_curTask.Finish();
					}
					m_prevTask = m_curTask;
					m_curTask = m_transitTask;
					res = TransitResult.Executed;
					m_state = State.Transit;
					break;
				}
			}
			// Zones exist but none matches yet, so the caller keeps waiting and nothing starts.
			if(res != TransitResult.Executed) {
				res = TransitResult.WaitZone;
			}
		}
		
		return res;
	}

	public CharacterLocomotion GetLocomotion() {
		return m_locomotion;
	}

	public CharacterTask GetCurrentTask() {
		return m_curTask;
	}

	/// <summary>
	/// -1 stands for no task, here and in the other ID getters.
	/// </summary>
	public int GetCurrentTaskID() {
		if(m_curTask == null) {
			return -1;
		}
        return m_curTask.GetID();
	}

	public CharacterTask GetNextTask() {
		return m_nextTask;
	}
	
	public int GetNextTaskID() {
		if(m_nextTask == null) {
			return -1;
		}
        return m_nextTask.GetID();
	}

	public CharacterTask GetPrevTask() {
		return m_prevTask;
	}

	public int GetPrevTaskID() {
		if(m_prevTask == null) {
			return -1;
		}
        return m_prevTask.GetID();
	}

	public State GetState() {
		return m_state;
	}

	public CharacterTaskTransit GetTransitTask() {
		return m_transitTask;
	}

	public int GetTransitTaskFromID() {
		if(m_transitTask == null) {
			return -1;
		}
        return m_transitTask.GetFromID();
	}

	public int GetTransitTaskToID() {
		if(m_transitTask == null) {
			return -1;
		}
        return m_transitTask.GetToID();
	}

	/// <summary>
	/// Returns the task that became current, which is either the transit task or the queued task,
	/// or null when nothing switched, for example while waiting for a zone.
	/// </summary>
	private CharacterTask ProcessQueue() {
		CharacterTask t = null;
		if(m_nextTask != null) {
			bool starting = false;
			
			if(m_curTask == null) {
				starting = true;
			} else {
				// During a transit the queued task is started directly, without searching for
				// another transit.
				if(m_state != State.Transit) {
                    TransitResult result = ExecuteTransitTask();
					
					if(result == TransitResult.Executed) {
						t = m_transitTask;
					} else if(result == TransitResult.DontHave) {
						starting = true;
					}
				} else {
					starting = true;
				}
			}
				
			// If no transit task, trying next task
            if(starting) {
				if(m_curTask != null) {
					if(State.Transit != m_state) {
                        int taskID0 = m_curTask.GetID();
                        int taskID1 = m_nextTask.GetID();
						// модифицирования текущего стейта для того, 
						// чтобы с него смогла переехать анимация из трансита (например)
						// модификация включает в себя изменение текущей анимации соответсвенно тому, как идет синк
                        
                        if (m_matrix.GetRelation(taskID0, taskID1).GetBlend().m_sync)
                        {
					        string name = m_matrix.GetRelation(taskID0, taskID1).GetBlend().m_syncName;
                            float frame;
					        // An empty sync name copies the normalized time as it is; a named
					        // stream goes through CalcSynchronizeFrame.
					        if (name == null || name == string.Empty)
                            {
						        frame = m_curTask.GetCurrentTime();
					        }
					        else
                            {
						        frame = CalcSynchronizeFrame(m_curTask, m_nextTask, name);
					        }
					        m_nextTask.SetCurrentTime(frame);//синк первого стейта со вторым	                            
                        }

					}
					if (!m_curTask.IsFinished())
                    {
						// если текущий таск еще не закончился
						// то его нужно закончить
						m_curTask.Finish();	                            
					}
				}
				// A transit task is never stored as the previous task, so after a transit
				// m_prevTask still refers to the task before it.
				if(m_curTask != null && !m_curTask.IsTaskTransit()) {
					m_prevTask = m_curTask;
				}
				m_curTask = m_nextTask; //замена текущего стейта на следущий
				t = m_curTask;
                m_state = State.Running;
	            m_nextTask = null;
            }
		}
		return t;
	}

	/// <summary>
	/// Returns true when the request changed the queue. Queuing the already queued task only
	/// updates its force flag, and queuing the current task is ignored.
	/// </summary>
	public bool QueueTask(CharacterTask task, bool force) {
		bool res = false;
        if (task == m_nextTask)
        {
			if(m_forceNextTask != force) {
				m_forceNextTask = force;
				res = true;
			}
        }
		else if(task != m_curTask)
		{ // добавление любого отличного по типу анимации task в следущий стейт
			if(m_nextTask == null) {
	            res = true;
	        } else {
	            // Если сейчас осуществляется переход 
				if(State.Transit == m_state && m_transitTask.GetToID() == m_nextTask.GetID()) {
	                // While a transit heads to the queued task, an equal-priority request wins
	                // only if the transit task is breakable or the request is forced.
	                if(task.GetPriority() > m_nextTask.GetPriority()) {
	                    res = true;
	                } else if(task.GetPriority() == m_nextTask.GetPriority()) {
						if(m_transitTask.GetCanBreak() || force) {
		                    res = true;
		                }
	                }
	            } else {
	                // In all other cases a higher priority always wins, and an equal one wins if
	                // the queued task is breakable, the request is forced, or the queued task was
	                // not forced. A forced, unbreakable Normal task therefore keeps its place
	                // against an unforced Normal request.
	                if(task.GetPriority() > m_nextTask.GetPriority()) {
	                    res = true;
	                }
	                else if (task.GetPriority() == m_nextTask.GetPriority()) {
	                    if(m_nextTask.GetCanBreak() || force || !m_forceNextTask) {
	                        res = true;
	                    }
	                }

	            }
	        }	
		
			if(res) {
				m_nextTask = task;	
				m_forceNextTask = force;

				m_locomotion.OnDispatherStateChanged();
				m_locomotion.OnTaskQueued(m_nextTask);
			}
        }
        return res;
	}

	public bool StateIsTransiting() {
		return (State.Transit == m_state);
	}

	/// <summary>
	/// Returns what ProcessQueue returned, or null when the queue was not processed this call.
	/// </summary>
	public CharacterTask Tick() {
		CharacterTask startedTask = null;
		
		CharacterTask preCurTask = m_curTask;
		
		if(CanProcessQueue ()) {
			startedTask = ProcessQueue ();
		}
			
		if(preCurTask != m_curTask) {
			
			float x = 0.0f;
			
			if(preCurTask == null) {
				x = 0.0f;
			} else {
				// Leaving a transit task for anything other than its target means the transit was
				// broken. The fade time then comes from the transit's break dampers for the new
				// task, or from the matrix default if there is no entry.
				if(preCurTask.IsTaskTransit() && m_transitTask.GetToID() != m_curTask.GetID()) {
					Dictionary<int, float> dict = m_matrix.GetRelation(m_transitTask.GetFromID(), m_transitTask.GetToID()).GetTransitSet().m_breakDampers;
					if(!dict.TryGetValue(m_curTask.GetID(), out x)) {
						x = m_matrix.GetDefaultDamper();
					}
				} else {	//если предыдущий таск не трансит, то это блендинг
					if(!preCurTask.IsTaskTransit() && !m_curTask.IsTaskTransit()) {	//если ни тот не другой трансит, то прыгаем на начальный фрейм из сетки (если точка предусмотрена)
						TaskRelation rel = m_matrix.GetRelation(preCurTask.GetID(), m_curTask.GetID());
						
						TaskRelation.Blend blend = rel.GetBlend();

						// Only a start point index above 0 causes a jump; index 0 keeps the time
						// set earlier, for example by sync.
						if(blend.m_startPoint > 0) {
							m_curTask.SetCurrentTime(m_curTask.GetStartPoints()[blend.m_startPoint]);
						}
					}
					
					x = m_matrix.GetDamper(preCurTask.GetID(), m_curTask.GetID());
				}
			}
			
			// x is the crossfade duration, and it is 0 for the very first task.
			m_curTask.Start(x, m_locomotion.GetSpeed());
			
			// Callbacks fire in this order: end of the old task, state change, start of the new
			// task.
			if(preCurTask != null) {
				m_locomotion.OnTaskEnd(preCurTask);
			}
			
			m_locomotion.OnDispatherStateChanged();
			m_locomotion.OnTaskStarted(m_curTask);
        }
		
		return startedTask;
	}
}
