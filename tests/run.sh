#!/bin/bash
# Runs the installer's two jobs as a user does, bin/InstallUtil.exe on bin/ConfigSetting.dll, on target
# folders made here, and compares the files they leave with what is expected.
cd "$(dirname "$0")/.."
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
passed=0 failed=0

run() { mono bin/InstallUtil.exe "$@" bin/ConfigSetting.dll > /dev/null; }
crlf() { printf '%s\r\n' "$@"; }
before=('[GENERAL]' 'Name=IPC' '' '[online]' 'Port=502' 'PreDownLoadProject_001 = OLD.CFG' '' '[OTHER]' 'X=1')
keys=(PreDownLoadBootProject_001=ADAMIO.CFG PreDownLoadChanges_001=ADAMIO.CFG PreDownLoadProject_001=ADAMIO.CFG
      PreDC_DownloadFile_001=ADAMIO.CFG)
modules=$'\nAdvantech ADAM5510KW Modbus slave Out;OUTPUT;OMBS.DLL
Advantech ADAM5510KW Modbus slave In;INPUT;IMBS.DLL
Advantech ADAM5510KW;OUTPUT;ADAM5510.DLL
Advantech ADAM5510 MODBUS TCP Output;OUTPUT;MBTcp.DLL
Advantech ADAM5510KW;INPUT;ADAM5510.DLL'

# a: the four keys set in a lower-case [online] among other sections; b: a missing .set file is made;
# c: a missing plc/IPC_30 folder is left missing, and the list is still written.
test_install() {
    local a=$tmp/a b=$tmp/b c=$tmp/c
    mkdir -p $a/plc/IPC_30 $b/plc/IPC_30 $c
    crlf "${before[@]}" > $a/plc/IPC_30/IPC_30.set
    run /targetdir=$a/ && run /targetdir=$b/ && run /targetdir=$c/ &&
    cmp $a/plc/IPC_30/IPC_30.set <(crlf "${before[@]:0:5}" "${keys[2]}" "${keys[0]}" "${keys[1]}" "${keys[3]}" "${before[@]:6}") &&
    cmp $a/IOMODLIST.CSV <(echo "$modules") && [ ! -e $a/tempFile ] &&
    cmp $b/plc/IPC_30/IPC_30.set <(crlf '[ONLINE]' "${keys[@]}") &&
    cmp $c/IOMODLIST.CSV <(echo "$modules") && [ ! -e $c/plc ]
}

test_uninstall() {
    local d=$tmp/d
    mkdir -p $d/plc/IPC_30
    crlf "${before[@]}" > $d/plc/IPC_30/IPC_30.set
    run /targetdir=$d/ && run /u /targetdir=$d/ &&
    cmp $d/plc/IPC_30/IPC_30.set <(crlf "${before[@]:0:5}" "${before[@]:6}") &&
    cmp $d/IOMODLIST.CSV <(echo)
}

for t in test_install test_uninstall; do
    if $t; then passed=$((passed + 1)); else echo "FAIL: $t"; failed=$((failed + 1)); fi
done
echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
