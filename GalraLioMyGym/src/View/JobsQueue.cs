/*
 * Runs coroutine jobs one after another on a MonoBehaviour owner. The head of the list is the job
 * in progress, and when a job ends its wrapper removes it and starts the next one.
 */
namespace GalraLio.MyGym.View
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class JobsQueue
    {
        protected struct JobInfo
        {
            public IEnumerator job;

            public JobInfo(IEnumerator job)
            {
                this.job = job;
            }
        }

        /// <summary>
        /// This is only the starting capacity of the list; more jobs than this still fit.
        /// </summary>
        private const int initialJobsCount = 12;

        private MonoBehaviour owner;
        private List<JobInfo> jobsQueue;

        public int JobsCount { get { return jobsQueue.Count; } }

        public JobsQueue(MonoBehaviour owner, int initialJobsCount = initialJobsCount)
        {
            this.owner = owner;
            this.jobsQueue = new List<JobInfo>(initialJobsCount);
        }

        public void QueueJob(IEnumerator jobCoroutine)
        {
            jobsQueue.Add(new JobInfo(jobCoroutine));
            // A count of one means nothing was running, so the new job starts now; otherwise it
            // waits behind the jobs ahead of it. For example, queuing A and then B while A runs
            // leaves B waiting until A's wrapper ends.
            if (jobsQueue.Count == 1)
            {
                owner.StartCoroutine(JobWrapper(jobsQueue[0]));
            }
        }

        private IEnumerator JobWrapper(JobInfo jobInfo)
        {
            // Steps the job by hand and passes each yielded value on to Unity, so waits inside the
            // job still take effect.
            while (jobInfo.job.MoveNext())
            {
                yield return jobInfo.job.Current;
            }

            if (jobsQueue.Count > 0)
            {
                // Removes the finished job from the head before starting the new head.
                jobsQueue.RemoveAt(0);

                if (jobsQueue.Count > 0)
                    owner.StartCoroutine(JobWrapper(jobsQueue[0]));
            }
        }
    }
}
