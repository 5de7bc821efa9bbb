# make test     installs what is missing, builds MSLib and the stand-ins, runs the tests
# make example  the same, then starts the example against a local SMTP server
SHELL := /bin/bash
BUILD := $(CURDIR)/build
STUBS := $(BUILD)/stubs
DEBS := mono-complete python3-aiosmtpd gcc iproute2

# How MSLib runs under Mono here: backslash paths, the Win32 stand-in for kernel32 and
# advapi32, the stand-ins' folder first on PATH, and a registry and time zone of our own.
RUN_ENV = MONO_IOMAP=all LD_PRELOAD=$(STUBS)/libwin32.so LD_LIBRARY_PATH=$(STUBS) \
	PATH="$(STUBS):$$PATH" MONO_REGISTRY_PATH=$(BUILD)/registry \
	WIN32_STUB_TIMEZONE_FILE=$(BUILD)/timezone.txt NETSH_LOG=$(BUILD)/netsh.log

.PHONY: deps stubs test example

deps:
	@missing=""; for p in $(DEBS); do dpkg -s $$p >/dev/null 2>&1 || missing="$$missing $$p"; done; \
	if [ -n "$$missing" ]; then \
		apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $$missing; \
	fi

stubs: deps
	mkdir -p $(STUBS)
	gcc -Wall -O2 -shared -fPIC -o $(STUBS)/libwin32.so stubs/win32.c
	ln -sf libwin32.so $(STUBS)/libadvapi32.so
	cp stubs/regedit stubs/netsh.exe stubs/nicInfo.bat $(STUBS)/
	ln -sf netsh.exe '$(STUBS)/\netsh.exe'

test: stubs
	rm -rf $(BUILD)/registry $(BUILD)/timezone.txt $(BUILD)/netsh.log $(BUILD)/tmp
	mkdir -p $(BUILD)/tmp
	$(RUN_ENV) TMPDIR=$(BUILD)/tmp dotnet test tests/MSLib.Tests

example: stubs
	dotnet build example -o $(BUILD)/example
	port=$$(/usr/bin/python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'); \
	rm -rf $(BUILD)/maildir; \
	/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:$$port -c aiosmtpd.handlers.Mailbox $(BUILD)/maildir & smtp=$$!; \
	sleep 1; \
	$(RUN_ENV) mono $(BUILD)/example/Example.exe $(BUILD)/example-root 127.0.0.1 $$port; rc=$$?; \
	kill $$smtp; exit $$rc
