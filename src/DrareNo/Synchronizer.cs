using System;
using System.Threading;
using System.Collections;

namespace DrareNo
{
	/// <summary>
	/// Synchronizer allows to synchonize threads. It is organised
	/// around checkpoints and layers. Checkpoints support 
	/// synchronization between several running threads across
	/// multiple layers of assemblies. Layers for a given checkpoint
	/// will all complete the previous checkpoint before entering the
	/// next one. In general the last thread to reach the checkpoint will
	/// do specific post or pre processing before the others are allowed to
	/// continue executing beyond the checkpoint. To pass two consecutive checkpoints
	/// a thread must call CheckPoint.
	/// Layers also support synchronization tasks, but only internaly in the
	/// scope of the current assembly. The main application must synchronize
	/// layers into the same assembly.
	/// The example below uses two layers. Each layer joins into checkpoints 0 and 1.
	/// Layer 0 adds post processing at checkpoint 1 to handle results.
	/// Checkpoint 2 is not used here
	/// Checkpoint 3 is used for cleanup.
	/// Thread 2 and Thread 3 are not managed by the synchronizer and may join at a
	/// layer in any order.
	/// 
	///  Job A [Layer 0]                        Job B [Layer 1]           
	///      o syncLayer1.CheckPoint(0)            o syncLayer0.CheckPoint(0) 
	///      o       ......                        o     .......              
	///      o syncLayer1.CheckPoint(1)           o syncLayer0.CheckPoint(1)  
	///     #o# <-- post processing                o     .......							   
	///      o syncLayer0.CheckPoint(2)            o syncLayer0.CheckPoint(2)    		      	  
	//       o syncLayer0.CheckPoint(3) <-- cleanup o syncLayer0.CheckPoint(3) 
	///      
	///      Thread 2                             Thread 3
	///      o thread 2 does work                 o thread 3 does work
	///      o thread 2 ends                      o thread 3 ends
	/// </summary>
	public class Synchronizer
	{
		public static Synchronizer GetSynchronizer(string id)
		{
			 lock(synchronizersList)
			{
				// The Hashtable indexer gives null for an unknown id, so the first request creates
				// the instance. Holding the lock keeps one instance per id.
				Synchronizer sync = (Synchronizer) synchronizersList[id];
				if (sync == null)
				{
					sync = new Synchronizer();
					synchronizersList.Add(id,sync);
				}
				return sync;
			}
		}

		// Allows spliting synchronized threads, if needed
		public void Delegates (Thread from, Thread to)
		{
			lock(this)
			{
				if (from == null || to == null)
					return;

				if (!checkPoints.ContainsKey(from) 
					&& !assemblyPoints.ContainsKey(from))
					throw new SynchronizerException("The calling thread is not registered");

				// The target inherits the source's progress and overwrites any entry of its own. A
				// null argument changes nothing.
				if (checkPoints.ContainsKey(from))
				{
					checkPoints[to] = checkPoints[from];
					checkPoints.Remove(from);
				}
				if (assemblyPoints.ContainsKey(from))
				{
					assemblyPoints[to] = assemblyPoints[from];
					assemblyPoints.Remove(from);
				}
			}
		}

		// Main thread must registed to enable synchronization
		public void Register(int wait_sec)
		{
			lock (this)
			{
				if (!subscriptionsAreOpen)
				{
					Console.Out.WriteLine("Synchronizer.Register() --> subscriptions are closed");
					throw new SynchronizerException("Cannot register because a session is already in progress");
				}

				Console.Out.WriteLine("Synchronizer.Register()");
				assemblyPoints[Thread.CurrentThread]= 0;

				// -1 keeps step 0 closed until each registered thread reaches its own
				// CheckPoint(0).
				checkPoints[Thread.CurrentThread]= -1;

				//wait until no other thread pulses for wait_sec seconds
				do
				{
				}
				while(Monitor.Wait(this,wait_sec*1000)); // released

				subscriptionsAreOpen=false;
			}
			// Called outside the lock because CheckPoint takes the lock itself.
			CheckPoint(0);
		}

		// Main thread must unregister
		public void Unregister()
		{
			lock (this)
			{
				assemblyPoints.Remove(Thread.CurrentThread);
				checkPoints.Remove(Thread.CurrentThread);

				// last guy closes the door
				if(checkPoints.Count==0 && assemblyPoints.Count==0)
				{
					Console.Out.WriteLine("Synchronizer.Unregister() --> subscriptions are open");
					subscriptionsAreOpen=true;
				}
				else
				{
					Console.Out.WriteLine("Synchronizer.Unregister()");
				}

				//tell the layers that a layer dropped
				Monitor.PulseAll(this);
			}
		}

		/*Synchronizes on a checkpoint. Blocks until all layers/threads reach the same step.
		 * Returns true for the last thread to go through the checkpoint
		 */
		public bool CheckPoint(int step)
		{
			// Default value
			bool isLastEntry=false;
			int foundInStep;
			int totalCount;
			bool hasWaited=false;

			lock(this)
			{
				if (!checkPoints.ContainsKey(Thread.CurrentThread) && !assemblyPoints.ContainsKey(Thread.CurrentThread))
					throw new SynchronizerException("The calling thread is not registered");

				// Record last thread for this particular barrier, each time another one shows
				checkPoints[Thread.CurrentThread]=step;

				Console.WriteLine("Thread {0} enters checkpoint {1}",Thread.CurrentThread.Name,step);

				// Wake threads blocked in Register or at a barrier so they recount with this step.
				Monitor.PulseAll(this); // let layers and assemblies join


				// Loop until every thread still counted has entered this step. Monitor.Wait
				// releases the lock so the others can record their step.
				do
				{
					foundInStep = 0;
					totalCount = checkPoints.Count; // Count could change during the loop

					// Threads exactly one step ahead have already left this barrier, so they are
					// dropped from the total instead of holding it shut. Threads still at a lower
					// step, including -1 from Register, keep it closed.
					foreach (int threadStep in checkPoints.Values) // check all layers/thread progression
					{
						if(threadStep == step)
							foundInStep++;
						else if (threadStep > step)
						{
							if(threadStep-step == 1) // already moved on to the next step
								totalCount--; // other threads cannot be in a lower step when leaving
						}
					}

					if (foundInStep == totalCount && !hasWaited)
						isLastEntry=true; // We are the last to enter the barrier

					if (totalCount != foundInStep)
					{
						hasWaited=true;
						Monitor.Wait(this); // let other pass
					}
				}
				// Several layers might enter in the last part, we check for that
				while (foundInStep < totalCount); // wait until all layers are in the same value

				Console.WriteLine("Thread {0} leaves checkpoint {1}",Thread.CurrentThread.Name,step);

				Monitor.PulseAll(this);
			} // unlock

			return isLastEntry;
		}

		/*Synchronizes on a checkpoint. Blocks until all threads reach the assembly point.
		 */
		public void AssemblyPoint(int step)
		{
			int foundInStep;
			int totalCount;

			lock(this)
			{
				if (!assemblyPoints.ContainsKey(Thread.CurrentThread))
					throw new SynchronizerException("The calling thread is not registered");

				int myAssemblyStep= (int) assemblyPoints[Thread.CurrentThread];

				// Assembly steps must strictly increase per thread. They start at 0, so the first
				// valid step is 1.
				if (step <= myAssemblyStep)
					throw new SynchronizerException("The thread is trying to sync on an old assembly point");

				// Record last point for this assembly
				assemblyPoints[Thread.CurrentThread]= step;

				// Allow thread to skip CheckPoints, if previously in assemblies
				checkPoints.Remove(Thread.CurrentThread); 

				Console.WriteLine("Thread {0} reached assembly point {1}",Thread.CurrentThread.Name,step);

				Monitor.PulseAll(this); // let layers and assemblies join
				do
				{
					foundInStep = 0;
					totalCount = assemblyPoints.Count; // Count could change during the loop
					foreach (int assemblyStep in assemblyPoints.Values) // check all layers progression
					{
						// When assembled, all layers see a progression to steps greater or equal
						if (assemblyStep >= step) 
							foundInStep++;
					}

					if (totalCount != foundInStep)
						Monitor.Wait(this); // let other pass
				}
				// Several layers might enter in the last part, we check for that
				while (foundInStep < totalCount); // wait until all layers are in the same value

				Monitor.PulseAll(this);
			} 
		}

		public Synchronizer() {}

		private static readonly Hashtable synchronizersList = new Hashtable();

		private readonly Hashtable assemblyPoints = new Hashtable();
		private readonly Hashtable checkPoints = new Hashtable();
		private bool subscriptionsAreOpen = true;



		public class SynchronizerException : Exception
		{
			public SynchronizerException(string reason) : base(reason) {}
		}

	}
}
