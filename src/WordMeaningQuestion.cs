/*
 * Holds one multiple-choice question, its answer options and a correct-answer index, with an
 * exact-match check against the options.
 */
using System.Collections.Generic;

struct WordMeaningQuestion
{
    public string question;
    public List<string> answers;
    public int correctAnswerIndex;

    public bool answerExists(string answer)
    {
        bool exists = false;
        foreach (string s in answers)
        {
            // Uses case-sensitive ordinal string equality and stops at the first match, so a
            // duplicate option still yields true.
            if (answer == s)
            {
                exists = true;
                break;
            }
        }

        return exists;
    }
}
