/*
 * Runs IEnumerator jobs one after another as coroutines on the owning MonoBehaviour. QueueJob
 * appends to a list and starts a wrapper only when the list has just reached one entry; otherwise
 * a wrapper is already running. Each wrapper steps its job to the end, removes the head entry,
 * then starts the next. The head of the list is always the running job.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View {
    public class JobsQueue {
        protected struct JobInfo {
            public IEnumerator job;
            public JobInfo(IEnumerator job) {
                this.job = job;
            }
        }

        private const int initialJobsCount = 12;

        private MonoBehaviour owner;
        private List<JobInfo> jobsQueue;

        public JobsQueue(MonoBehaviour owner, int initialJobsCount = initialJobsCount) {
            this.owner = owner;
            this.jobsQueue = new List<JobInfo>(initialJobsCount);
        }

        public int JobsCount { get { return this.jobsQueue.Count; } }

        public void QueueJob(IEnumerator jobCoroutine) {
            this.jobsQueue.Add(new JobInfo(jobCoroutine));
            if (this.jobsQueue.Count == 1) {
                this.owner.StartCoroutine(JobWrapper(this.jobsQueue[0]));
            }
        }

        private IEnumerator JobWrapper(JobInfo jobInfo) {
            while (jobInfo.job.MoveNext()) {
                // Passing Current through lets Unity act on the job's yield instructions, such as
                // waits.
                yield return jobInfo.job.Current;
            }
            if (this.jobsQueue.Count > 0) {
                this.jobsQueue.RemoveAt(0);
                if (this.jobsQueue.Count > 0) {
                    this.owner.StartCoroutine(JobWrapper(this.jobsQueue[0]));
                }
            }
            yield break;
        }
    }
}
