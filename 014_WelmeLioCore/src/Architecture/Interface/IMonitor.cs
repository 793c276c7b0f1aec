namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// Progress and cancellation view of a running job, as handed to the helpers a job calls.
    /// </summary>
    public interface IMonitor
    {
        /// <summary>
        /// False once the job has been cancelled or its processor shut down; loops test it before
        /// each step.
        /// </summary>
        bool Running { get; }

        /// <summary>
        /// Sets the status text; a "&lt;%Status%&gt;" token in it is replaced by the current message.
        /// </summary>
        void SetMessageTemplate(string strTemplate);

        /// <summary>
        /// Starts a step with a message and no known total.
        /// </summary>
        void Initialise(string strMessage);

        /// <summary>
        /// Starts a step with a message and the total the progress counts towards.
        /// </summary>
        void Initialise(string strMessage, int intTotal);

        /// <summary>
        /// Reports how far the current step has come.
        /// </summary>
        void UpdateProgress(int intPosition);
    }
}
