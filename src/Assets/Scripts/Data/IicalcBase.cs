public delegate bool IsFinished();
