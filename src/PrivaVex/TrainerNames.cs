/*
 * Ten trainer identifiers, with testMinigame as the default zero value.
 */
namespace PrivaVex
{
  public enum TrainerNames
  {
    testMinigame,
    testScene,
    classSelector,
    classSelectorRegister,

    junior, 
    middle, 
    senior, 

    testJunior, 
    testMiddle, 
    testSenior
  }
}
