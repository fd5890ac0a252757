/*
 * Logs in against the replacement server with the demo account and with a wrong password. It
 * checks MyInfo, the labels, the panels and the stored password.
 */
using UnityEngine;
using Xunit;
using static Portal;

public class LoginTests {
  [Fact]
  public void GoodLoginLoadsTheDataAndOpensTheContractList() {
    Login();
    Assert.Equal("demo", MyInfo.id);
    Assert.Equal("demo", Text("IdLabel"));
    Assert.Equal(8, MyInfo.contracts.Count);
    Assert.Equal(3, MyInfo.jobs.Count);
    Assert.Equal(1, MyInfo.followups.Count);
    Assert.NotNull(MyInfo.cards["101"]);
    Assert.False(Shown("Login"));
    Assert.True(Shown("ContractList"));
    Assert.Equal("PC-2026-0101", Text("ContractRow#0", "ContractNumber"));
    Assert.Equal("PS-2026-0102", Text("ContractRow#1", "ContractNumber"));
    Assert.False(Shown("Grey"));
    // The stored value must be neither empty nor the typed password.
    Assert.NotEqual("demo1234", PlayerPrefs.GetString("pass"));
    Assert.NotEmpty(PlayerPrefs.GetString("pass"));
  }

  [Fact]
  public void WrongPasswordShowsTheErrorAndLoadsNothing() {
    // Cleared first so the null check proves the failed login loaded nothing, rather than data
    // left over from an earlier test.
    MyInfo.contracts = null;
    Login("wrong");
    Assert.True(Shown("DialogPanel"));
    Assert.Equal("帳號或密碼錯誤。", Text("DialogText"));
    Assert.False(Shown("Grey"));
    Assert.Null(MyInfo.contracts);
    Assert.True(Shown("Login"));
  }
}
