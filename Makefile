# Builds the installer and the stand-ins for what Windows gives into bin/; `make test` runs the tests.
all: bin/ConfigSetting.dll bin/libkernel32.so bin/InstallUtil.exe

bin/ConfigSetting.dll: src/Installer1.cs
	mkdir -p bin
	mcs -target:library -r:System.Configuration.Install.dll -out:$@ $<

bin/libkernel32.so: stubs/kernel32.c
	mkdir -p bin
	gcc -shared -fPIC -o $@ $<

bin/InstallUtil.exe: stubs/InstallUtil.cs
	mkdir -p bin
	mcs -r:System.Configuration.Install.dll -out:$@ $<

test: all
	bash tests/run.sh

.PHONY: all test
