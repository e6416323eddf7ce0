using System.Collections.Generic;

public class AIStateEntry
{
}

public class AIStateTable : GUtTableLoader
{
}

public class AIState
{
}
