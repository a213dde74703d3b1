import io, os, re, signal, subprocess, time, urllib.parse, urllib.request, zipfile
import pytest

SITE = "http://127.0.0.1:8080/"


@pytest.fixture(scope="module", autouse=True)
def site():
    proc = subprocess.Popen("./run", cwd=os.path.dirname(__file__) + "/..", start_new_session=True)
    for _ in range(120):
        try:
            urllib.request.urlopen(SITE + "Login.aspx", timeout=60)
            break
        except OSError:
            time.sleep(1)
    yield
    os.killpg(proc.pid, signal.SIGTERM)
    proc.wait()


class Browser:
    def __init__(self):
        self.opener = urllib.request.build_opener(urllib.request.HTTPCookieProcessor())

    def open(self, page, form=None, **fields):
        if fields:
            fields = {**dict(re.findall(r'type="hidden" name="(\w+)" id="\w+" value="([^"]*)"', form or self.open(page))), **fields}
        answer = self.opener.open(SITE + page, fields and urllib.parse.urlencode(fields).encode(), timeout=60)
        self.url, self.body = answer.url, answer.read()
        return self.body.decode("latin-1")


def logged_in(password="meter2026"):
    browser = Browser()
    browser.text = browser.open("Login.aspx", user="admin", password=password, login="Log in")
    return browser


def export(barcodes, **boxes):
    browser = logged_in()
    text = browser.open("Reports.aspx", SNlist="\r\n".join(barcodes), export="Export", **boxes)
    if "Download.aspx" not in text:
        return " ".join(re.findall(r"alert\('(.*?)'\)", text))
    browser.open("Download.aspx")
    return zipfile.ZipFile(io.BytesIO(browser.body))


def test_login():
    browser = Browser()
    browser.open("Reports.aspx")
    assert "Login" in browser.url
    browser = logged_in("wrong")
    assert "Login" in browser.url and "Wrong user name or password." in browser.text
    browser = logged_in()
    assert "Reports" in browser.url and "Meter Test Report Export System" in browser.text


def test_logout():
    browser = logged_in()
    browser.open("Reports.aspx", __EVENTTARGET="lnkOut")
    browser.open("Reports.aspx")
    assert "Login" in browser.url
    browser.open("Reports.aspx", browser.text, SNlist="SP0001", export="Export")
    assert "Login" in browser.url


def test_common_export():
    first = logged_in()
    first.open("Reports.aspx", SNlist="TP0001", export="Export", Common="on")
    report = export([" sp0001 ", "TP0001"], Common="on")
    assert sorted(report.namelist()) == ["Common/SP0001.pdf", "Common/TP0001.pdf"]
    text = report.read("Common/SP0001.pdf")
    assert b"(Barcode: SP0001)" in text and b"(Test bench: 2)" in text and b"(Creep test: Pass)" in text
    assert "SP0001" not in first.open("Download.aspx")


def test_russia_and_both():
    report = export(["TP0001"], Russia="on")
    assert report.namelist() == ["Russia/TP0001.pdf"] and b"(Error at Ib: 0.12 %)" in report.read("Russia/TP0001.pdf")
    assert len(export(["SP0001", "TP0001"], Common="on", Russia="on").namelist()) == 4
    assert export(["SP0001"]) == ""


def test_errors():
    for barcodes, message in ((["SP-01"], "SP-01 may hold only"),
                              (["TP0001", "xx0001"], "2 row of source lists. The wrong barcode is XX0001"),
                              (["SP0002"], "no OK result records for the  1 row (Barcode: SP0002"),
                              (["SP0001"] * 501, "contains 501 rows. At most 500")):
        assert message in export(barcodes, Common="on")
