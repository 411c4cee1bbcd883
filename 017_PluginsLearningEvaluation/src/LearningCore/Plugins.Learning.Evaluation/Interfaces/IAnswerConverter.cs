/*
 * Converts answer data from one representation into another.
 */
using System;

namespace Campus.Learning.Evaluation {
    public interface IAnswerConverter {
        object Convert(object data);
    }
}
