using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// The results of one scan application within an exam.
    /// </summary>
    public interface IScanNode : INamedObject<string>
    {
        /// <summary>True while the scan is the exam's active one.</summary>
        bool IsActive { get; set; }

        /// <summary>The application's name.</summary>
        string ApplicationName { get; }

        /// <summary>The application's category.</summary>
        string CategoryName { get; }

        /// <summary>Called when a property of the exam's information changed.</summary>
        void OnExamInfoPropertyChanged(string propertyName);
    }
}
